/*
 * Sends exceptions to the Bugsnag crash-reporting service through one shared client, created on
 * first use of Instance. The private constructor sets the app version, the release stage and a
 * user record, so every report from this process carries the same user id. Each Notify call writes
 * a local log line before reporting.
 */
using Bugsnag.Clients;
using System;
using Caltevel.Core.Helpers;

namespace Caltevel.Core.BusinessLogic
{
    public class BugsnagManager
    {
        private const string API_KEY = "YOUR_BUGSNAG_API_KEY";
        private BaseClient _baseClient;
        /// <summary>
        /// Private so that instances come only from Instance. The user id is a new GUID for each
        /// process, and the user name and email are both set to the Windows account name.
        /// </summary>
        private BugsnagManager()
        {
            _baseClient = new BaseClient(API_KEY); // Creates a Bugsnag client
            _baseClient.Config.AppVersion = "1.0.0.0";
            _baseClient.Config.ReleaseStage = "Beta";
            _baseClient.Config.SetUser(Guid.NewGuid().ToString(), Environment.UserName, Environment.UserName);
        }

        private static readonly object padlock = new object();
        private static BugsnagManager instance = null;

        /// <summary>
        /// Every read takes the lock, so when several threads call it at once, only one creates the
        /// client and all of them get the same instance.
        /// </summary>
        public static BugsnagManager Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        Utility.LogMessage("Instance");
                        instance = new BugsnagManager();
                    }
                    return instance;
                }
            }
        }

        public void Notify(Exception ex)
        {
            Utility.LogMessage("Notify");
            _baseClient.Notify(ex);
        }

        /// <summary>
        /// Builds a Metadata object with data under a tab named Data, and logs a local line before
        /// calling the client.
        /// </summary>
        public void Notify(Exception ex, Object data)
        {
            Utility.LogMessage("Notify");
            var metadata = new Bugsnag.Metadata();
            metadata.AddToTab("Data", data);
            _baseClient.Notify(ex, metadata);
        }
    }
}
