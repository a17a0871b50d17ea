/*
 * Tests the static helpers and small services: the employee-type check and log-out, email
 * validation, LQP level parsing, turning a sheet row into a contact, the sync request body,
 * logging and error reports. Most tests assert on return values; the logger and error-report tests
 * read back the written log file and the captured standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caltevel.Core.BusinessLogic;
using Caltevel.Core.Domain;
using Caltevel.Core.Excel;
using Caltevel.Core.Helpers;
using Caltevel.Core.Model;
using Caltevel.Core.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Caltevel.Core.Tests
{
    public class HelperTests
    {
        [Fact]
        public void EmployeeTypeMatchesAndLogOutDropsTheUser()
        {
            var userService = new UserService();
            // These cases expect a match only when both numbers are equal.
            Assert.True(userService.IsValidEmployeeType(7, 7));
            Assert.False(userService.IsValidEmployeeType(7, 8));
            Assert.True(userService.LogOut());

            PluginManager pluginManager = TestSetup.NewPluginManager();
            pluginManager.UserInfo = new User { Token = "t" };
            // Log-out on the manager is expected to set IsLogOut and drop UserInfo.
            pluginManager.LogOut();
            Assert.True(pluginManager.IsLogOut);
            Assert.Null(pluginManager.UserInfo);
        }

        [Fact]
        public void EmailsAreChecked()
        {
            Assert.True(Utility.IsValidEmail("Ann.Lee+q1@mercy-hospital.org"));
            Assert.False(Utility.IsValidEmail("ann.lee@"));
            Assert.False(Utility.IsValidEmail("ann lee@mercy.org"));
            Assert.False(Utility.IsValidEmail(null));
        }

        [Fact]
        public void LqpLevelsAreSplit()
        {
            // The "Levels: " prefix is dropped and the rest is split on both '/' and ','. Items
            // are not trimmed, which is why " IT Director" keeps its leading space.
            Assert.Equal(new[] { "CIO", "CTO", " IT Director" }, Utility.ParseLqps("Levels: CIO/CTO, IT Director"));
        }

        [Fact]
        public void SheetRowBecomesAContact()
        {
            Dictionary<string, string> dbColumns = Utility.GetDBColumnNames();
            // The keys of GetDBColumnNames are the sheet column names, in the order GetColumnNames
            // gives them, and each value is the matching database column.
            Assert.Equal(Utility.GetColumnNames(), dbColumns.Keys);
            var excelObject = new ExcelObject { FirstName = "Ann", Email = "ann@mercy.org", Phone = "555-0100", Street = "1 Main St", BedCount = "350", color_code = "#FFFFFE|#FF0000" };

            contact converted = Utility.ConvertToDomainObjects(excelObject);

            Assert.Equal("Ann", converted.first_name);
            Assert.Equal("ann@mercy.org", converted.email);
            Assert.Equal("555-0100", converted.contact_number);
            Assert.Equal("1 Main St", converted.address);
            Assert.Equal("350", converted.bed_count);
            Assert.Equal("#FFFFFE|#FF0000", converted.color_code);
            // A column left unset on the ExcelObject comes out as an empty string, not null.
            Assert.Equal("", converted.alternate_email);
            Assert.Equal("contact_number", dbColumns["Phone"]);
        }

        [Fact]
        public void ContactsBecomeTheSyncRequestBody()
        {
            var contacts = new List<contact> { new contact { email = "ann@mercy.org", campaign = new campaign() } };

            JObject body = JObject.FromObject(contacts.ToJsonPostContact(7, "CAMP-100"));

            Assert.Equal("CAMP-100", (string)body["data"]["campaign_uid"]);
            Assert.Equal("7", (string)body["data"]["member_id"]);
            Assert.Equal("ann@mercy.org", (string)body["data"]["contact_data"][0]["email"]);
            // The request wraps the contacts under data together with campaign_uid and member_id,
            // which is sent as the string "7". The campaign navigation property is serialized as
            // null.
            Assert.Equal(JTokenType.Null, body["data"]["contact_data"][0]["campaign"].Type);
        }

        [Fact]
        public void LoggerWritesToTheLogFolder()
        {
            Logger.Setup();
            Utility.LogMessage("logger test line");

            // Single requires the log folder to hold exactly one file. FileShare.ReadWrite lets
            // the test read that file while the logger may still have it open.
            string logFile = Directory.GetFiles(Utility.GetLogFolder()).Single();
            using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("logger test line", reader.ReadToEnd());
            }
        }

        [Fact]
        public void ErrorReportGoesToStandardError()
        {
            TextWriter original = Console.Error;
            var error = new StringWriter();
            Console.SetError(error);
            try
            {
                BugsnagManager.Instance.Notify(new InvalidOperationException("sync broke"));
            }
            finally
            {
                Console.SetError(original);
            }
            Assert.Contains("sync broke", error.ToString());
            Assert.Contains("1.0.0.0", error.ToString());
            Assert.Contains("Beta", error.ToString());
        }
    }
}
