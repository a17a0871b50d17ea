/*
 * Plays the spreadsheet plug-in's part for one sync run: sign in, pull the campaign, its
 * do-not-contact list and its contacts, check the sheet rows from a JSON file, save the good ones,
 * push new and changed contacts, and print what the campaign's local database then holds.
 * Usage: Caltevel.Example EMAIL PASSWORD CAMPAIGN_UID ROWS.json
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caltevel.Core.BusinessLogic;
using Caltevel.Core.DAL.Managers;
using Caltevel.Core.Helpers;
using Caltevel.Core.Model;
using Caltevel.Core.Services;
using Newtonsoft.Json;

namespace Caltevel.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Taken before sign-in so the run time that SyncStatusInsert returns and records
            // covers the whole run, login included.
            DateTime start = DateTime.UtcNow;
            Logger.Setup();

            // Per the usage line, args[0] is the email and args[1] the password. A null result
            // ends the run with exit code 1 before any local file is touched.
            User user = new UserService().Login(args[0], args[1], 1, null);
            if (user == null)
            {
                Console.WriteLine("Sign-in refused.");
                return 1;
            }
            Console.WriteLine("Signed in as {0} (member {1}).", user.Name, user.MemberID);

            // The manager is bound to this member and campaign uid, and it works on that
            // campaign's own local database. The token is stored first, then the last sync time is
            // read; a campaign that was never synced leaves LastSyncDateTime at DateTime.MinValue.
            var pluginManager = new PluginManager(user.MemberID, args[2]) { UserInfo = user };
            pluginManager.UpdateUserToken(user.Token);
            pluginManager.ReadLastSyncTimeFromSettings();

            pluginManager.UpdateCampaign();
            pluginManager.UpdateDNCs(args[2]);
            // The campaign is read back from the local database rather than taken from the pull,
            // so null here means the pull stored nothing under that uid.
            var campaign = new CampaignManager().GetByCampaignId(pluginManager.ConnectionString, args[2]);
            if (campaign == null)
            {
                Console.WriteLine("Campaign {0} could not be pulled.", args[2]);
                return 1;
            }
            Console.WriteLine("Campaign: {0} for {1} ({2}), {3} do-not-contact entries.", campaign.campaign_name, campaign.account_name, campaign.status,
                new DncManager().GetAll(pluginManager.ConnectionString, args[2]).Count());

            // The second argument is true only when no sync time was stored, so the first run
            // pulls every contact and later runs pull only those changed since the last sync.
            var pulled = new CampaignService().FetchCampainContacts(pluginManager.LastSyncDateTime, pluginManager.LastSyncDateTime == DateTime.MinValue, user.Token, pluginManager);
            pluginManager.SaveDataToDb(null, pulled.AsQueryable());
            Console.WriteLine("Pulled {0} contacts from the server.", pulled.Count);

            var rows = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<string, object>>>(File.ReadAllText(args[3]));
            var reasons = pluginManager.ValidateExcel(rows).ToDictionary(row => row, row => "a missing value, a bad email, a non-numeric number or an email already stored");
            // Only rows that passed ValidateExcel are checked here, and the first list that
            // matches wins, so each row carries one reason. Each row must hold non-null
            // CompanyName, Website and Email values, or the indexer or ToString throws.
            foreach (var row in rows.Where(r => !reasons.ContainsKey(r.Key)))
            {
                if (pluginManager.ValidateCompanyDNC(row.Value["CompanyName"].ToString()))
                    reasons[row.Key] = "company on the do-not-contact list";
                else if (pluginManager.ValidateWebsiteDNC(row.Value["Website"].ToString()))
                    reasons[row.Key] = "website on the do-not-contact list";
                else if (pluginManager.ValidateEmailDNC(row.Value["Email"].ToString()))
                    reasons[row.Key] = "email on the do-not-contact list";
            }
            foreach (var reason in reasons.OrderBy(r => r.Key))
            {
                Console.WriteLine("Row {0} ({1}) is rejected: {2}.", reason.Key, rows[reason.Key]["Email"], reason.Value);
            }

            // Only rows without a reason are saved. UpdateLocalUID must follow the save, because
            // the local uid it writes ("EXCEL" plus the row id) needs the id that the save
            // assigns.
            pluginManager.ConvertLocalExcelDatatoContactAndSave(rows.Where(r => !reasons.ContainsKey(r.Key)).ToDictionary(r => r.Key, r => r.Value));
            pluginManager.UpdateLocalUID();

            int limit = Convert.ToInt32(user.excel_sync_limit);
            pluginManager.getUnsyncedDataFromLocalDB(limit);
            pluginManager.UpdateSoftDelete();
            // The update push runs only when stored contacts changed, and both reads use the same
            // limit taken from the user's sheet-sync setting.
            decimal changed = pluginManager.getUpdatedRowsCount(pluginManager);
            if (changed > 0)
            {
                pluginManager.SyncLocalUpdatedDataToServer(pluginManager.getUpdatedDataFromLocalDB(limit));
            }
            Console.WriteLine("Pushed the new contacts and {0} changed ones.", changed);

            // The result is the elapsed time as hh:mm:ss; for example, a 65-second run gives
            // "00:01:05".
            Console.WriteLine("Sync took {0}.", pluginManager.SyncStatusInsert("manual", start, DateTime.UtcNow, 1));
            // The time is written in the form that ReadLastSyncTimeFromSettings parses back, so
            // the next run pulls incrementally from this moment.
            pluginManager.UpdateLastSyncTime(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));

            Console.WriteLine("Local contacts:");
            // Soft-deleted contacts are left out. A missing campaign_contact_uid means the server
            // has not yet assigned one.
            foreach (var contact in new ContactManager().GetDataToRender(pluginManager.ConnectionString).ToList())
            {
                Console.WriteLine("  {0,-40} {1,-34} sync_status {2}", contact.email, contact.campaign_contact_uid ?? "(not synced)", contact.sync_status);
            }
            Console.WriteLine("Log folder: {0}", Utility.GetLogFolder());
            return 0;
        }
    }
}
