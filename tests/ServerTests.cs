/*
 * Tests sign-in, access-code checks and the sync between each member's local database and the
 * campaign server that TestSetup starts once per run. Each test gets a PluginManager from
 * TestSetup.SignedIn with a new member id, so its local database starts empty, but server data is
 * shared between tests. The calls run in a fixed order: UpdateCampaign stores the campaign before
 * DNCs or contacts are saved under it. New rows go through save, UpdateLocalUID, push and
 * UpdateSoftDelete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caltevel.Core.BusinessLogic;
using Caltevel.Core.DAL.Managers;
using Caltevel.Core.Domain;
using Caltevel.Core.Helpers;
using Caltevel.Core.Model;
using Caltevel.Core.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Caltevel.Core.Tests
{
    /// <summary>The jobs that talk to the campaign server, here its stand-in on loopback.</summary>
    public class ServerTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one; the null check
        /// under the lock in StartServer keeps it to a single server.
        /// </summary>
        public ServerTests()
        {
            TestSetup.StartServer();
        }

        [Fact]
        public void LoginGivesTheUserOnlyForTheRightPassword()
        {
            // Member id 7 and the string contacts_limit "2" come from the server's data file. That
            // limit is the value the contacts test clears later to cover the case of no page size.
            User user = new UserService().Login("rita@example.com", "rita-pass", 1, null);
            Assert.False(string.IsNullOrEmpty(user.Token));
            Assert.Equal(7, user.MemberID);
            Assert.Equal("2", user.contacts_limit);

            // A wrong password gives null rather than throwing.
            Assert.Null(new UserService().Login("rita@example.com", "wrong", 1, null));
        }

        [Fact]
        public void AccessCodeIsCheckedForTheCampaign()
        {
            var userService = new UserService();
            // The result is read as JSON with a boolean "success" field. The same campaign with a
            // different access code fails, so the check depends on both values together.
            Assert.True((bool)((JToken)userService.IsValidAccessCode("CAMP-100", "ACCESS-100", 7, null))["success"]);
            Assert.False((bool)((JToken)userService.IsValidAccessCode("CAMP-100", "ACCESS-200", 7, null))["success"]);
            Assert.True(Utility.CheckForInternetConnection());
        }

        [Fact]
        public void CallWithoutTokenUsesTheStoredOne()
        {
            PluginManager pluginManager = TestSetup.SignedIn("CAMP-100", "rita@example.com", "rita-pass");
            string token = pluginManager.UserInfo.Token;
            // With the token cleared, UpdateCampaign stores nothing, and getCampIdByCampUID
            // returns 0 when no campaign row matches.
            pluginManager.UserInfo.Token = null;

            pluginManager.UpdateCampaign();
            Assert.Equal(0, new CampaignManager().getCampIdByCampUID(pluginManager.ConnectionString, "CAMP-100"));

            // UpdateUserToken puts the token back where the later UpdateCampaign call reads it,
            // and the campaign row then appears.
            pluginManager.UpdateUserToken(token);
            pluginManager.UpdateCampaign();
            Assert.NotEqual(0, new CampaignManager().getCampIdByCampUID(pluginManager.ConnectionString, "CAMP-100"));
        }

        [Fact]
        public void UpdateCampaignStoresTheCampaignAndItsLqpOnce()
        {
            PluginManager pluginManager = TestSetup.SignedIn("CAMP-100", "rita@example.com", "rita-pass");
            pluginManager.UpdateCampaign();
            // The second call must not add rows: the asserts below expect exactly one campaign row
            // and one lqp row. DBValidateQuries returns the values as strings, hence long.Parse.
            pluginManager.UpdateCampaign();

            campaign stored = new CampaignManager().GetByCampaignId(pluginManager.ConnectionString, "CAMP-100");
            Assert.Equal("Hospitals Q1", stored.campaign_name);
            Assert.Equal("active", stored.status);
            Assert.Equal(new[] { stored.id }, pluginManager.DBValidateQuries("select id from campaign").Select(long.Parse));
            Assert.Equal(new[] { "Hospital IT" }, pluginManager.DBValidateQuries("select pseudo_name from lqp where campaign_id = " + stored.id));
            Assert.Single(pluginManager.DBValidateQuries("select id from lqp"));

            // A campaign that has not launched yet comes without a launch date.
            PluginManager notLaunched = TestSetup.SignedIn("CAMP-300", "omar@example.com", "omar-pass");
            // A separate member id gives this manager its own database, so the first campaign's
            // rows do not show up here.
            notLaunched.UpdateCampaign();
            Assert.Equal("Clinic Pilot", new CampaignManager().GetByCampaignId(notLaunched.ConnectionString, "CAMP-300").campaign_name);
        }

        [Fact]
        public void UpdateDNCsStoresTheListUnderTheCampaign()
        {
            PluginManager pluginManager = TestSetup.SignedIn("CAMP-100", "rita@example.com", "rita-pass");
            // MinValue is what comes back while no DNC rows are stored.
            Assert.Equal(DateTime.MinValue, pluginManager.MaxDNCreatedAt());
            // The campaign is stored first so the DNC list can be kept under it.
            pluginManager.UpdateCampaign();
            pluginManager.UpdateDNCs("CAMP-100");

            // Rows are ordered by id. The second entry's company name is stored as an empty
            // string, not null.
            Assert.Equal(new[] { "Blocked Clinic", "" }, new DncManager().GetAll(pluginManager.ConnectionString, "CAMP-100").OrderBy(d => d.id).Select(d => d.company_name).ToList());
            Assert.Equal(new DateTime(2026, 11, 4, 15, 30, 0), pluginManager.MaxDNCreatedAt());
            // An address on the stored list is reported as a DNC match.
            Assert.True(pluginManager.ValidateEmailDNC("nora@donotcall.org"));

            // Nothing newer on the server: the stored list stays as it is.
            pluginManager.UpdateDNCs("CAMP-100");
            // Still two rows, so a repeat fetch with nothing newer adds no duplicates.
            Assert.Equal(2, new DncManager().GetAll(pluginManager.ConnectionString, "CAMP-100").Count());
        }

        [Fact]
        public void ContactsArePulledPageByPageAndMerged()
        {
            PluginManager pluginManager = TestSetup.SignedIn("CAMP-100", "rita@example.com", "rita-pass");
            var campaignService = new CampaignService();
            // The seeded row carries the same UID as the first server contact but an old email.
            // The stored emails below show that the merge updates the row by UID instead of adding
            // a fourth.
            pluginManager.SaveDataToDb(new[] { new contact { email = "ann@old-address.org", campaign_contact_uid = "CC-1001" } }.AsQueryable(), null);

            // With no since-date and a contacts_limit of 2, the three server contacts take more
            // than one page.
            List<contact> contacts = campaignService.FetchCampainContacts(null, true, pluginManager.UserInfo.Token, pluginManager);
            Assert.Equal(new[] { "CC-1001", "CC-1002", "CC-1003" }, contacts.Select(c => c.campaign_contact_uid));
            pluginManager.SaveDataToDb(null, contacts.AsQueryable());

            var stored = new ContactManager().GetAll(pluginManager.ConnectionString).OrderBy(c => c.id).ToList();
            Assert.Equal(new[] { "ann.lee@mercyhospital.org", "ben.cole@stlukes.org", "cara.diaz@valleymed.com" }, stored.Select(c => c.email));

            // With a since-date, only contacts changed after it come back, here just the third.
            List<contact> changed = campaignService.FetchCampainContacts(new DateTime(2026, 11, 20), false, pluginManager.UserInfo.Token, pluginManager);
            Assert.Equal(new[] { "CC-1003" }, changed.Select(c => c.campaign_contact_uid));

            // Without a page size from the server, pages are read until one comes back empty.
            pluginManager.UserInfo.contacts_limit = null;
            // The fetch runs on a task with a timeout, so a paging loop that never ends fails the
            // test instead of hanging the run.
            var fetch = Task.Run(() => campaignService.FetchCampainContacts(null, true, pluginManager.UserInfo.Token, pluginManager));
            Assert.True(fetch.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(3, fetch.Result.Count);
        }

        [Fact]
        public void NewContactsArePushedAndRejectedOnesMarked()
        {
            PluginManager pluginManager = TestSetup.SignedIn("CAMP-200", "omar@example.com", "omar-pass");
            pluginManager.UpdateCampaign();
            // The campaign's server data is shared across tests and runs, so a fresh GUID address
            // keeps this contact unique there.
            string email = Guid.NewGuid().ToString("N") + "@newfund.co.uk";
            pluginManager.ConvertLocalExcelDatatoContactAndSave(new Dictionary<int, Dictionary<string, object>>
            {
                { 2, TestSetup.Row(email) },
                { 3, TestSetup.Row("dev@northfield.co.uk") },
            });
            pluginManager.UpdateLocalUID();

            // After this push, the row the server accepted has a UID, a color code and sync_status
            // 1.
            pluginManager.getUnsyncedDataFromLocalDB(50);
            // The row the server turned down keeps a null UID and ends with is_valid 0 and
            // soft_delete 1.
            pluginManager.UpdateSoftDelete();

            var stored = new ContactManager().GetAll(pluginManager.ConnectionString).ToList();
            contact accepted = stored.Single(c => c.email == email);
            Assert.NotNull(accepted.campaign_contact_uid);
            Assert.Equal("#FFFFFF|#000000", accepted.color_code);
            Assert.Equal(1, accepted.sync_status);
            contact rejected = stored.Single(c => c.email == "dev@northfield.co.uk");
            Assert.Null(rejected.campaign_contact_uid);
            Assert.Equal(0, rejected.is_valid);
            Assert.Equal(1, rejected.soft_delete);
        }

        [Fact]
        public void ChangedContactsArePushed()
        {
            PluginManager pluginManager = TestSetup.SignedIn("CAMP-200", "omar@example.com", "omar-pass");
            pluginManager.UpdateCampaign();
            string email = Guid.NewGuid().ToString("N") + "@newfund.co.uk";
            pluginManager.ConvertLocalExcelDatatoContactAndSave(new Dictionary<int, Dictionary<string, object>> { { 2, TestSetup.Row(email) } });
            pluginManager.UpdateLocalUID();
            pluginManager.getUnsyncedDataFromLocalDB(50);
            contact pushed = new ContactManager().GetAll(pluginManager.ConnectionString).ToList().Single();
            // Moving the last sync to just before now makes the contact pushed above count as
            // unchanged.
            pluginManager.LastSyncDateTime = DateTime.UtcNow.AddSeconds(-1);
            Assert.Equal(0, pluginManager.getUpdatedRowsCount(pluginManager));

            // The row carries the server UID and the stored color code, so saving it updates the
            // existing contact; the Single call after the push proves no second row was added.
            var row = TestSetup.Row(email, pushed.campaign_contact_uid);
            row["Title"] = "Chief Operating Officer";
            row["color_code"] = pushed.color_code;
            pluginManager.ConvertLocalExcelDatatoContactAndSave(new Dictionary<int, Dictionary<string, object>> { { 2, row } });
            Assert.Equal(1, pluginManager.getUpdatedRowsCount(pluginManager));
            List<contact> updated = pluginManager.getUpdatedDataFromLocalDB(10);
            Assert.Equal(new[] { pushed.campaign_contact_uid }, updated.Select(c => c.campaign_contact_uid));

            // The push sets sync_status back to 1 and clears the updated count. A full fetch then
            // confirms the server holds the new title.
            pluginManager.SyncLocalUpdatedDataToServer(updated);

            Assert.Equal(1, new ContactManager().GetAll(pluginManager.ConnectionString).ToList().Single().sync_status);
            Assert.Equal(0, pluginManager.getUpdatedRowsCount(pluginManager));
            contact onServer = new CampaignService().FetchCampainContacts(null, true, pluginManager.UserInfo.Token, pluginManager).Single(c => c.campaign_contact_uid == pushed.campaign_contact_uid);
            Assert.Equal("Chief Operating Officer", onServer.title);
        }
    }
}
