using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Caltevel.Core.BusinessLogic;
using Caltevel.Core.Helpers;
using Caltevel.Core.Model;
using Caltevel.Core.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Caltevel.Core.Tests
{
    /// <summary>
    /// Each test run keeps its campaign files in a folder of its own, and each PluginManager made
    /// here gets a member id of its own, so no two tests share a local database.
    /// </summary>
    public static class TestSetup
    {
        private static int _memberId = 100;
        private static CampaignServer.CampaignServer _server;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UseAFreshDataFolder()
        {
            string dataHome = Path.Combine(Path.GetTempPath(), "caltevel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        public static PluginManager NewPluginManager(string campUID = null)
        {
            return new PluginManager(Interlocked.Increment(ref _memberId), campUID ?? Guid.NewGuid().ToString("N"));
        }

        /// <summary>A sheet row as the plug-in hands it on: every column filled, numbers numeric.</summary>
        public static Dictionary<string, object> Row(string email, string campaignContactUid = "")
        {
            var row = new Dictionary<string, object>();
            foreach (string column in Utility.GetColumnNames())
            {
                row[column] = column + " value";
            }
            row["Email"] = email;
            row["AlternateEmail"] = "";
            row["Website"] = "example.com";
            row["Revenue"] = "1000000";
            row["TeamSize"] = "10";
            row["BedCount"] = "100";
            row["Aum"] = "0";
            row["campaign_contact_uid"] = campaignContactUid;
            row["color_code"] = "";
            row["lead_status_value"] = "";
            return row;
        }

        /// <summary>Starts the server stand-in once, on the port that App.config points at.</summary>
        public static void StartServer()
        {
            lock (typeof(TestSetup))
            {
                if (_server == null)
                {
                    _server = new CampaignServer.CampaignServer(Path.Combine(AppContext.BaseDirectory, "data.json"));
                    _server.Start(18765);
                }
            }
        }

        /// <summary>A PluginManager for the campaign, signed in as the stand-in's user.</summary>
        public static PluginManager SignedIn(string campUID, string email, string password)
        {
            StartServer();
            PluginManager pluginManager = NewPluginManager(campUID);
            pluginManager.UserInfo = new UserService().Login(email, password, 1, null);
            return pluginManager;
        }
    }
}
