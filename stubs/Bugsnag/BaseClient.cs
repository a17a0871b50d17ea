/*
 * Stand-in for the Bugsnag crash-report client, which this machine cannot reach. It keeps only the
 * members that Caltevel.Core calls, and Notify writes the report (exception, app version, release
 * stage, user and any metadata) to standard error instead of sending it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bugsnag.Clients
{
    public class BaseClient
    {
        public BaseClient(string apiKey)
        {
            Config = new Configuration();
        }

        public Configuration Config { get; private set; }

        public void Notify(Exception ex)
        {
            Console.Error.WriteLine("Bugsnag report: {0}\r\nApp version: {1}, release stage: {2}, user: {3} ({4}, {5})",
                ex, Config.AppVersion, Config.ReleaseStage, Config.UserId, Config.UserName, Config.UserEmail);
        }

        public void Notify(Exception ex, Metadata data)
        {
            Notify(ex);
            Console.Error.WriteLine("Metadata: {0}", data);
        }
    }

    public class Configuration
    {
        public string AppVersion { get; set; }
        public string ReleaseStage { get; set; }
        public string UserId { get; private set; }
        public string UserName { get; private set; }
        public string UserEmail { get; private set; }

        public void SetUser(string id, string name, string email)
        {
            UserId = id;
            UserName = name;
            UserEmail = email;
        }
    }
}

namespace Bugsnag
{
    public class Metadata
    {
        private readonly Dictionary<string, object> _tabs = new Dictionary<string, object>();

        public void AddToTab(string tabName, object data)
        {
            _tabs[tabName] = data;
        }

        public override string ToString()
        {
            return string.Join(", ", _tabs.Select(t => t.Key + ": " + t.Value));
        }
    }
}
