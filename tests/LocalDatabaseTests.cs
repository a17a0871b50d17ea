/*
 * Tests the campaign's local SQLite store through PluginManager and the DAL managers. It covers
 * creating and reusing the file, session settings, sheet-row validation, do-not-contact checks,
 * inserting and merging sheet rows, merging pulled contacts, duplicate and validity marking,
 * sync-run records, and upserts of campaigns and LQPs. Each test starts from
 * TestSetup.NewPluginManager and reads results back through the managers or, with Scalar, through
 * raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Caltevel.Core.BusinessLogic;
using Caltevel.Core.DAL.Managers;
using Caltevel.Core.Domain;
using Caltevel.Core.Helpers;
using Xunit;

namespace Caltevel.Core.Tests
{
    public class LocalDatabaseTests
    {
        /// <summary>
        /// Every field but the name is fixed, so a second call with another name changes only
        /// campaign_name, which lets the tests check overwrite against insert.
        /// </summary>
        private static campaign Campaign(string campUID, string name = "Hospitals")
        {
            return new campaign { campaign_uid = campUID, account_name = "Northwind", campaign_name = name, status = "active", created_by = "rita", updated_by = "rita", launch_date = new DateTime(2026, 11, 2) };
        }

        /// <summary>
        /// Opens a separate connection on the manager's connection string to read tables the
        /// managers do not expose, such as sync_status. It returns the first column of the first
        /// row as a long.
        /// </summary>
        private static long Scalar(PluginManager pluginManager, string sql)
        {
            using (var connection = new SQLiteConnection(pluginManager.ConnectionString))
            {
                connection.Open();
                return Convert.ToInt64(new SQLiteCommand(sql, connection).ExecuteScalar());
            }
        }

        /// <summary>
        /// Single throws unless exactly one stored contact has this email, so each use also checks
        /// that a save did not add a duplicate row.
        /// </summary>
        private static contact Stored(PluginManager pluginManager, string email)
        {
            return new ContactManager().GetAll(pluginManager.ConnectionString).Where(c => c.email == email).ToList().Single();
        }

        [Fact]
        public void FirstPluginManagerCreatesTheCampaignFileAndTheNextReusesIt()
        {
            PluginManager first = TestSetup.NewPluginManager();
            // A false flag after the first manager means its file was just created. The file path
            // is the connection string minus its "data source=" prefix.
            Assert.False(Utility.IsSQLSchemaExist);
            Assert.True(File.Exists(first.ConnectionString.Substring("data source=".Length)));
            new ContactManager().SaveContact(first.ConnectionString, new contact { email = "kept@example.com" });

            // A second manager for the same member and campaign finds the file, reuses it, and
            // still sees the contact saved through the first.
            PluginManager second = new PluginManager(first.MemebrId, first.CampUID);
            Assert.True(Utility.IsSQLSchemaExist);
            Assert.Equal(first.ConnectionString, second.ConnectionString);
            Assert.Equal(1, new ContactManager().GetAll(second.ConnectionString).Count());
        }

        [Fact]
        public void SessionSettingsAreStoredAndReadBack()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            pluginManager.ReadLastSyncTimeFromSettings();
            // MinValue is what Program treats as "never synced" and answers with a full pull.
            Assert.Equal(DateTime.MinValue, pluginManager.LastSyncDateTime);

            pluginManager.UpdateUserToken("token-1");
            // The value is stored as text. It comes back unchanged from GetLastSyncTimeFromDB and
            // parsed into a DateTime by ReadLastSyncTimeFromSettings.
            pluginManager.UpdateLastSyncTime("2026-12-01 08:30:00");
            Assert.Equal("token-1", pluginManager.GetUserToken());
            Assert.Equal("2026-12-01 08:30:00", pluginManager.GetLastSyncTimeFromDB());

            pluginManager.ReadLastSyncTimeFromSettings();
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), pluginManager.LastSyncDateTime);
        }

        [Fact]
        public void ValidateExcelReturnsExactlyTheBadRows()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            new ContactManager().SaveContact(pluginManager.ConnectionString, new contact { email = "stored@example.com", campaign_contact_uid = "CC-1" });
            var rows = new Dictionary<int, Dictionary<string, object>>
            {
                { 2, TestSetup.Row("good@example.com") },
                { 3, TestSetup.Row("missing@example.com") },
                { 4, TestSetup.Row("not-an-email") },
                { 5, TestSetup.Row("revenue@example.com") },
                { 6, TestSetup.Row("team@example.com") },
                { 7, TestSetup.Row("beds@example.com") },
                { 8, TestSetup.Row("aum@example.com") },
                { 9, TestSetup.Row("STORED@example.com") },
                { 10, TestSetup.Row("stored@example.com", "CC-1") },
            };
            // Each change below spoils one row for a single reason. Row 4 has a malformed email,
            // and row 9 repeats the stored email in another case without a contact uid.
            rows[3]["Title"] = null;
            rows[5]["Revenue"] = "a lot";
            rows[6]["TeamSize"] = "ten";
            rows[7]["BedCount"] = "";
            rows[8]["Aum"] = "1.5";

            // Row 10 passes because it carries CC-1, the uid of the stored contact with that
            // email, so it counts as that contact, not as a duplicate. Row 8 shows that "1.5" is
            // rejected for Aum.
            Assert.Equal(new[] { 3, 4, 5, 6, 7, 8, 9 }, pluginManager.ValidateExcel(rows).OrderBy(n => n));
        }

        [Fact]
        public void DoNotContactChecksMatchCompanyWebsiteAndEmail()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            new DncManager().SaveAll(pluginManager.ConnectionString, new List<dnc>
            {
                new dnc { company_name = "Blocked Clinic", website = "http://www.blockedclinic.com", website_domain = "blockedclinic.com" },
                new dnc { email = "nora@donotcall.org", website_domain = "" },
            }.AsQueryable());

            // Company names match regardless of case and of surrounding spaces.
            Assert.True(pluginManager.ValidateCompanyDNC(" blocked CLINIC "));
            Assert.False(pluginManager.ValidateCompanyDNC("Open Clinic"));
            // Websites match on the domain whatever the scheme, the www prefix or the letter case.
            Assert.True(pluginManager.ValidateWebsiteDNC("blockedclinic.com"));
            Assert.True(pluginManager.ValidateWebsiteDNC("https://www.blockedclinic.com"));
            Assert.True(pluginManager.ValidateWebsiteDNC("HTTPS://WWW.BlockedClinic.com"));
            Assert.False(pluginManager.ValidateWebsiteDNC("openclinic.com"));
            Assert.True(pluginManager.ValidateEmailDNC("nora@donotcall.org"));
            Assert.True(pluginManager.ValidateEmailDNC("Nora@DoNotCall.org"));
            Assert.True(pluginManager.ValidateEmailDNC("anyone@blockedclinic.com"));
            Assert.False(pluginManager.ValidateEmailDNC("ann@openclinic.com"));
        }

        [Fact]
        public void SheetRowsAreInsertedOrMergedIntoTheStoredContact()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            // The campaign is stored first so that inserted rows can take its local id as
            // campaign_id.
            new CampaignManager().Update(pluginManager.ConnectionString, Campaign(pluginManager.CampUID));
            long campaignId = new CampaignManager().getCampIdByCampUID(pluginManager.ConnectionString, pluginManager.CampUID);
            new ContactManager().SaveContact(pluginManager.ConnectionString, new contact { email = "old@example.com", title = "Old", campaign_contact_uid = "CC-9", color_code = "#FFFFFF|#000000", sync_status = 1 });

            var changed = TestSetup.Row("old@example.com", "CC-9");
            changed["Title"] = "New";
            changed["color_code"] = "#FFFFFF|#000000";
            // Row 2 has a new email and no uid, so it is inserted. Row 3 carries CC-9, so it is
            // merged into the stored contact.
            pluginManager.ConvertLocalExcelDatatoContactAndSave(new Dictionary<int, Dictionary<string, object>> { { 2, TestSetup.Row("new@example.com") }, { 3, changed } });

            Assert.Equal(2, new ContactManager().GetAll(pluginManager.ConnectionString).Count());
            contact added = Stored(pluginManager, "new@example.com");
            Assert.Equal(campaignId, added.campaign_id);
            Assert.Equal(pluginManager.MemebrId, added.created_by);
            Assert.StartsWith("BATCH CREATE", added.btach_id);
            // A new row gets this colour code and no campaign_contact_uid until the server accepts
            // it.
            Assert.Equal("#FFFFFE|#FF0000", added.color_code);
            Assert.Null(added.campaign_contact_uid);
            contact merged = Stored(pluginManager, "old@example.com");
            Assert.Equal("New", merged.title);
            // A merge sets sync_status back to 0, which marks the contact as changed for the next
            // update push.
            Assert.Equal(0, merged.sync_status);
            Assert.StartsWith("BATCH UPDATE", merged.btach_id);

            // The local uid is "EXCEL" plus the row id, so it can only be written after the
            // insert. UpdateBatchId then gives the new contact a batch id starting with "BATCH
            // First".
            pluginManager.UpdateLocalUID();
            pluginManager.UpdateBatchId();
            added = Stored(pluginManager, "new@example.com");
            Assert.Equal("EXCEL" + added.id, added.local_uid);
            Assert.StartsWith("BATCH First", added.btach_id);
        }

        [Fact]
        public void MergeKeepsTheFirstResponse()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            var contact = new contact { email = "reply@example.com", campaign_contact_uid = "CC-5", lead_status_value = "2", initial_contact = new DateTime(2026, 11, 1), first_response = "Interested", second_response = "Call me in May" };
            // The first argument is null here, as in Program. Saving again with the same
            // campaign_contact_uid updates the stored row rather than adding one, which Stored
            // confirms.
            pluginManager.SaveDataToDb(null, new[] { contact }.AsQueryable());
            contact.first_response = "Interested!";
            pluginManager.SaveDataToDb(null, new[] { contact }.AsQueryable());

            contact stored = Stored(pluginManager, "reply@example.com");
            Assert.Equal("Interested!", stored.first_response);
            // With a lead status present, the new first_response replaces the stored one and
            // second_response is kept.
            Assert.Equal("Call me in May", stored.second_response);

            // An item without a lead status keeps the stored follow-up fields.
            contact.lead_status_value = null;
            pluginManager.SaveDataToDb(null, new[] { contact }.AsQueryable());
            Assert.Equal("Interested!", Stored(pluginManager, "reply@example.com").first_response);
        }

        [Fact]
        public void BadRowsAreFoundAndMarked()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            var contacts = new ContactManager();
            // The ids are 1 to 4 in insert order. Row 3 differs from row 1 only in case and a
            // trailing space.
            contacts.SaveContact(pluginManager.ConnectionString, new contact { email = "a@example.com", alternate_email = "", campaign_contact_uid = "CC-1", title = "CIO" });
            contacts.SaveContact(pluginManager.ConnectionString, new contact { email = "b@example.com", alternate_email = "" });
            contacts.SaveContact(pluginManager.ConnectionString, new contact { email = "A@example.com ", alternate_email = "" });
            contacts.SaveContact(pluginManager.ConnectionString, new contact { email = "c@example.com", alternate_email = "b@example.com" });

            // The query orders rows so that each duplicate group is adjacent with its lowest id
            // first. The method returns the later ids as strings, here "3" as the repeat of id 1.
            Assert.Equal(new[] { "3" }, pluginManager.GetDuplicateIds("select id, email from contacts order by lower(trim(email)), id"));
            Assert.Equal(new[] { "4" }, pluginManager.CrossEmailValidation("select a.id, a.email, b.id from contacts a join contacts b on a.email = b.alternate_email"));
            // Ids come back as strings from the query's first column: the rows without a uid other
            // than 3.
            Assert.Equal(new[] { "2", "4" }, pluginManager.DBValidateQuries("select id from contacts where campaign_contact_uid is null and id <> 3"));

            // With ids 1, 3 and 4 marked and soft deletes applied, the render list holds only 2
            // and the invalid list only 1, so 3 and 4 appear in neither.
            pluginManager.UpdateValididty("1,3,4");
            pluginManager.UpdateSoftDelete();
            Assert.Equal(new long[] { 2 }, contacts.GetDataToRender(pluginManager.ConnectionString).Select(c => c.id).ToList());
            Assert.Equal(new long[] { 1 }, contacts.GetInvalidDataToRender(pluginManager.ConnectionString).Select(c => c.id).ToList());

            // The check is true for a, which has a campaign_contact_uid, and false for b, which
            // has none.
            Assert.True(pluginManager.CheckEmailInDB("a@example.com"));
            Assert.False(pluginManager.CheckEmailInDB("b@example.com"));
            Assert.Equal("CIO", pluginManager.getContactValueByContactUID("title", "CC-1"));
            // An unknown uid gives an empty string, not null.
            Assert.Equal("", pluginManager.getContactValueByContactUID("title", "CC-404"));
        }

        [Fact]
        public void SyncStatusInsertRecordsTheRun()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            DateTime start = new DateTime(2026, 12, 18, 9, 0, 0);

            // 65 seconds is formatted as "00:01:05", and a sync_status row is written with the
            // type, that time and the status.
            Assert.Equal("00:01:05", pluginManager.SyncStatusInsert("manual", start, start.AddSeconds(65), 1));
            Assert.Equal(1, Scalar(pluginManager, "select count(*) from sync_status where sync_type = 'manual' and total_time = '00:01:05' and status = 1"));
        }

        [Fact]
        public void ContactsAreReadForTheSheet()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            var contacts = new ContactManager();
            // An empty contacts table gives 0.
            Assert.Equal(0, contacts.GetLastId(pluginManager.ConnectionString));
            contacts.SaveContact(pluginManager.ConnectionString, new contact { email = "one@example.com" });
            long lastId = contacts.GetLastId(pluginManager.ConnectionString);
            contacts.SaveContact(pluginManager.ConnectionString, new contact { email = "two@example.com" });
            contacts.SaveContact(pluginManager.ConnectionString, new contact { email = "gone@example.com", soft_delete = 1 });

            // Rows after lastId are returned even when soft-deleted, while GetDataToRender leaves
            // out the one with soft_delete 1.
            Assert.Equal(new[] { "two@example.com", "gone@example.com" }, contacts.GetGreaterThanLastId(pluginManager.ConnectionString, lastId).Select(c => c.email).ToList());
            Assert.Equal(2, contacts.GetDataToRender(pluginManager.ConnectionString).Count());

            // Saving with an existing id overwrites that row in place, so the count stays at
            // three.
            contacts.SaveContact(pluginManager.ConnectionString, new contact { id = lastId, email = "one@example.org" });
            Assert.Equal(new[] { "one@example.org", "two@example.com", "gone@example.com" }, contacts.GetAll(pluginManager.ConnectionString).OrderBy(c => c.id).Select(c => c.email).ToList());
        }

        [Fact]
        public void CampaignAndLqpAreStoredOnce()
        {
            PluginManager pluginManager = TestSetup.NewPluginManager();
            var campaigns = new CampaignManager();
            campaigns.Update(pluginManager.ConnectionString, Campaign(pluginManager.CampUID));
            // The same campaign_uid overwrites the stored row, leaving one campaign row that holds
            // the new name.
            campaigns.Update(pluginManager.ConnectionString, Campaign(pluginManager.CampUID, "Hospitals Q2"));
            Assert.Equal(1, Scalar(pluginManager, "select count(*) from campaign"));
            campaign stored = campaigns.GetByCampaignId(pluginManager.ConnectionString, pluginManager.CampUID);
            Assert.Equal("Hospitals Q2", stored.campaign_name);

            var lqps = new LqpManager();
            // The first Update inserts a row because the id is 0. Given the id it found, the
            // second Update overwrites that row, so there is still one lqp row.
            lqps.Update(pluginManager.ConnectionString, new lqp { campaign_id = stored.id, pseudo_name = "Hospital IT" });
            long lqpId = lqps.getIdByCampID(pluginManager.ConnectionString, stored.id);
            lqps.Update(pluginManager.ConnectionString, new lqp { id = lqpId, campaign_id = stored.id, pseudo_name = "Hospital CIO" });
            Assert.Equal(1, Scalar(pluginManager, "select count(*) from lqp where pseudo_name = 'Hospital CIO'"));
            Assert.Equal(1, Scalar(pluginManager, "select count(*) from lqp"));
            // A campaign id with no lqp row gives 0.
            Assert.Equal(0, lqps.getIdByCampID(pluginManager.ConnectionString, stored.id + 1));
        }
    }
}
