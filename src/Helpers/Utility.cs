/*
 * Gathers shared helpers: settings read once from app configuration, folder paths under local
 * application data, the per-campaign SQLite file, email and list parsing, spreadsheet-to-contact
 * conversion, column name tables and log4net logging. Most methods catch their own exceptions, log
 * them through LogExceptionMessage and return null or false, so callers must check for those
 * values rather than expect exceptions. Every folder path nests under CaltevelExcel and the
 * PluginVersion setting, so a different version setting points to a separate set of SQLite, log
 * and Excel folders.
 */
using Caltevel.Core.Domain;
using Caltevel.Core.Excel;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Reflection;
using System.Text.RegularExpressions;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace Caltevel.Core.Helpers
{
    public static class Utility
    {
        #region Public members
        /// <summary>
        /// Read from the ApiBase app setting in the static constructor; the internal setter lets
        /// other code in this assembly replace it.
        /// </summary>
        public static string ApiBase { get; internal set; }

        /// <summary>
        /// Written by GetSQLiteFile: false when the file was just copied from Schema.db, true when
        /// it already existed. It is a single static flag, so it reflects only the most recent call
        /// and must be read right after that call.
        /// </summary>
        public static bool IsSQLSchemaExist { get; private set; }
        #endregion

        #region Private members
        /// <summary>
        /// Static field initializers run before the static constructor body, so this logger is
        /// ready when the constructor logs.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Caches for GetColumnNames and GetDBColumnNames; null means the table has not been built
        /// yet.
        /// </summary>
        private static List<string> _columnNames = null;
        private static Dictionary<string, string> _dbColumnNames = null;
        public static int EXCEL_COUNTER = 1000;
        /// <summary>
        /// A missing PluginVersion key leaves this null, and string concatenation in the folder
        /// methods treats null as empty.
        /// </summary>
        private static string PluginVersion = string.Empty;
        #endregion

        /// <summary>
        /// Runs once, before the first use of any Utility member, and loads both settings from app
        /// configuration. A missing key yields null rather than an exception.
        /// </summary>
        static Utility()
        {
            try
            {
                Utility.ApiBase = ConfigurationManager.AppSettings["ApiBase"];
                Utility.LogMessage(string.Format("API Base: {0}", Utility.ApiBase));

                Utility.PluginVersion = ConfigurationManager.AppSettings["PluginVersion"];
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "IsValidEmail", ex);
            }
        }

        public static bool IsValidEmail(string email)
        {
            try
            {
                const string pattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
                var regEx = new Regex(pattern, RegexOptions.IgnoreCase);
                bool validMail = regEx.IsMatch(email);
                if (!validMail)
                {
                    Utility.LogMessage("Email is not valid : " + email);
                }
                return validMail;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "IsValidEmail", ex);
                return false;
            }
        }

        /// <summary>
        /// Removes every "Levels:" occurrence (case-sensitive), trims the result, then splits on
        /// "/" and "," without trimming the pieces. For "Levels: VP/Director, CEO" the result is
        /// "VP", "Director" and " CEO", the last with its leading space. Null input returns null
        /// after logging.
        /// </summary>
        public static List<string> ParseLqps(string decision_makers)
        {
            try
            {
                if (decision_makers.Contains("Levels:"))
                {
                    decision_makers = decision_makers.Replace("Levels:", null).Trim();
                }
                // StringSplitOptions.None keeps empty strings, so "A//B" or a trailing comma adds
                // empty entries.
                string[] lqpValues = decision_makers.Split(new string[] { "/", "," }, StringSplitOptions.None);
                List<string> cleanLqpValues = new List<string>();
                foreach (var lqpValue in lqpValues)
                {
                    cleanLqpValues.Add(lqpValue);
                }
                return cleanLqpValues;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "ParseLqps", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns a SQLite connection string for the file "{campaignId}_{excel_member_id}.sqlite3"
        /// in the SQLite folder, so campaign "c1" and member 7 give "data
        /// source=...\SQLLiteFiles\c1_7.sqlite3". The first call creates the file by copying
        /// Schema.db from the install folder, and later calls reuse it. Any failure, including a
        /// missing Schema.db, is logged and returns null.
        /// </summary>
        internal static string GetSQLiteFile(string campaignId, int excel_member_id)
        {
            try
            {
                string sqliteFile = GetSQLiteFolder(campaignId);
                sqliteFile = Path.Combine(sqliteFile, string.Format("{0}_{1}.sqlite3", campaignId, excel_member_id));
                if (!File.Exists(sqliteFile))
                {
                    var installDir = GetInstallFolder();
                    var schema = Path.Combine(installDir, "Schema.db");
                    // Cleared before the copy, so the flag is already false if File.Copy then
                    // throws.
                    IsSQLSchemaExist = false;
                    File.Copy(schema, sqliteFile);
                }
                else
                {
                    IsSQLSchemaExist = true;
                }
                return string.Format("data source={0}", sqliteFile);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetSQLiteFile", ex);
                return null;
            }
        }

        /// <summary>
        /// CodeBase is a file URI, not a path, so it is converted with LocalPath before the
        /// directory is taken.
        /// </summary>
        public static string GetInstallFolder()
        {
            try
            {
                var currentAssembly = Assembly.GetExecutingAssembly();
                var uri = new Uri(currentAssembly.CodeBase);
                return Path.GetDirectoryName(uri.LocalPath);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetInstallFolder", ex);
                return null;
            }
        }

        /// <summary>
        /// Builds LocalApplicationData\CaltevelExcel\{PluginVersion}\SQLLiteFiles and creates it if
        /// needed. campUID plays no part in the path, so all campaigns share this folder and are
        /// told apart by file name only.
        /// </summary>
        private static string GetSQLiteFolder(string campUID)
        {
            try
            {
                var folderPath = GetAppDataFolder() + "\\" + "CaltevelExcel" + "\\" + PluginVersion;
                folderPath += "\\" + "SQLLiteFiles";

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                return folderPath;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetSQLiteFolder", ex);
                return null;
            }
        }

        /// <summary>
        /// Only builds the path; Logger.Setup is what creates the folder.
        /// </summary>
        public static string GetLogFolder()
        {
            try
            {
                return GetAppDataFolder() + "\\" + "CaltevelExcel" + "\\" + PluginVersion + "\\" + "LogData";
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetLogFolder", ex);
                return null;
            }
        }

        /// <summary>
        /// Only builds the path and, unlike GetSQLiteFolder, does not create the folder.
        /// </summary>
        public static string GetExcelFolder()
        {
            try
            {
                return GetAppDataFolder() + "\\" + "CaltevelExcel" + "\\" + PluginVersion + "\\" + "ExcelFiles";
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetExcelFolder", ex);
                return null;
            }
        }

        /// <summary>
        /// The per-user local application data folder is the root of every path built here.
        /// </summary>
        private static string GetAppDataFolder()
        {
            try
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetAppDataFolder", ex);
                return null;
            }
        }

        /// <summary>
        /// Builds the 28 spreadsheet field names on the first call and returns that same instance
        /// afterwards, so a caller that modifies the list changes what every later caller sees.
        /// Each entry is a key in GetDBColumnNames.
        /// </summary>
        public static List<string> GetColumnNames()
        {
            try
            {
                if (_columnNames != null)
                    return _columnNames;

                _columnNames = new List<string>();

                _columnNames.Add("FirstName");
                _columnNames.Add("LastName");
                _columnNames.Add("Email");
                _columnNames.Add("AlternateEmail");
                _columnNames.Add("Title");
                _columnNames.Add("Department");
                _columnNames.Add("Phone");
                _columnNames.Add("Fax");
                _columnNames.Add("Website");
                _columnNames.Add("CompanyName");
                _columnNames.Add("Revenue");
                _columnNames.Add("TeamSize");
                _columnNames.Add("BedCount");
                _columnNames.Add("Aum");
                _columnNames.Add("Type");
                _columnNames.Add("Specialties");
                _columnNames.Add("Industry");
                _columnNames.Add("Domain1");
                _columnNames.Add("Domain2");
                _columnNames.Add("FoundedYear");
                _columnNames.Add("CompanySource");
                _columnNames.Add("ContactSource");
                _columnNames.Add("Street");
                _columnNames.Add("City");
                _columnNames.Add("State");
                _columnNames.Add("Zip");
                _columnNames.Add("Country");
                _columnNames.Add("TimeZone");

            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetColumnNames", ex);
                return null;
            }

            return _columnNames;
        }

        /// <summary>
        /// Maps each name from GetColumnNames to its database column. Most map to their snake_case
        /// form, but Phone, Fax and Street map to contact_number, fax_number and address, which
        /// matches what ConvertToDomainObjects assigns. The map is cached and shared in the same
        /// way as GetColumnNames.
        /// </summary>
        public static Dictionary<string, string> GetDBColumnNames()
        {
            try
            {
                if (_dbColumnNames != null)
                    return _dbColumnNames;

                _dbColumnNames = new Dictionary<string, string>();

                _dbColumnNames.Add("FirstName", "first_name");
                _dbColumnNames.Add("LastName", "last_name");
                _dbColumnNames.Add("Email", "email");
                _dbColumnNames.Add("AlternateEmail", "alternate_email");
                _dbColumnNames.Add("Title", "title");
                _dbColumnNames.Add("Department", "department");
                _dbColumnNames.Add("Phone", "contact_number");
                _dbColumnNames.Add("Fax", "fax_number");
                _dbColumnNames.Add("Website", "website");
                _dbColumnNames.Add("CompanyName", "company_name");
                _dbColumnNames.Add("Revenue", "revenue");
                _dbColumnNames.Add("TeamSize", "team_size");
                _dbColumnNames.Add("BedCount", "bed_count");
                _dbColumnNames.Add("Aum", "aum");
                _dbColumnNames.Add("Type", "type");
                _dbColumnNames.Add("Specialties", "specialties");
                _dbColumnNames.Add("Industry", "industry");
                _dbColumnNames.Add("Domain1", "domain1");
                _dbColumnNames.Add("Domain2", "domain2");
                _dbColumnNames.Add("FoundedYear", "founded_year");
                _dbColumnNames.Add("CompanySource", "company_source");
                _dbColumnNames.Add("ContactSource", "contact_source");
                _dbColumnNames.Add("Street", "address");
                _dbColumnNames.Add("City", "city");
                _dbColumnNames.Add("State", "state");
                _dbColumnNames.Add("Zip", "zip");
                _dbColumnNames.Add("Country", "country");
                _dbColumnNames.Add("TimeZone", "time_zone");
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetAppDataFolder", ex);
                return null;
            }

            return _dbColumnNames;
        }

        /// <summary>
        /// Copies a spreadsheet row into a new contact field by field. AlternateEmail and TimeZone
        /// turn null or empty into "", while every other string passes through as given, null
        /// included. created_by and updated_by are set to 0, and campaign_contact_uid and
        /// lead_status_value are not carried over. A null excelObj throws inside the initializer,
        /// and null is returned after logging.
        /// </summary>
        public static contact ConvertToDomainObjects(ExcelObject excelObj)
        {
            try
            {
                return new contact
                {
                    first_name = excelObj.FirstName,
                    last_name = excelObj.LastName,
                    email = excelObj.Email,
                    alternate_email = string.IsNullOrEmpty(excelObj.AlternateEmail) ? "" : excelObj.AlternateEmail,
                    time_zone = string.IsNullOrEmpty(excelObj.TimeZone) ? "" : excelObj.TimeZone,
                    title = excelObj.Title,
                    contact_number = excelObj.Phone,
                    fax_number = excelObj.Fax,
                    company_name = excelObj.CompanyName,
                    revenue = excelObj.Revenue,
                    industry = excelObj.Industry,
                    domain1 = excelObj.Domain1,
                    domain2 = excelObj.Domain2,
                    company_source = excelObj.CompanySource,
                    contact_source = excelObj.ContactSource,
                    department = excelObj.Department,
                    address = excelObj.Street,
                    city = excelObj.City,
                    state = excelObj.State,
                    zip = excelObj.Zip,
                    country = excelObj.Country,
                    created_by = 0,
                    updated_by = 0,
                    team_size = excelObj.TeamSize,
                    website = excelObj.Website,
                    bed_count = excelObj.BedCount,
                    aum = excelObj.Aum,
                    type = excelObj.Type,
                    specialties = excelObj.Specialties,
                    founded_year = excelObj.FoundedYear,
                    color_code = excelObj.color_code
                };
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "GetAppDataFolder", ex);
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh contact from an existing one. It copies the listed fields, including
        /// local_uid, campaign_contact_uid and both timestamps, resets created_by and updated_by to
        /// 0, and turns a null alternate_email or time_zone into "". btach_id gets "BATCH Update "
        /// plus the current UTC time to the minute as yyyy-MM-dd HH:mm, so contacts converted
        /// within the same minute share one value. Unlisted fields keep the new object's defaults.
        /// Null input returns null after logging.
        /// </summary>
        public static contact ConvertContactToDomainObjects(contact contactData)
        {
            try
            {
                return new contact
                {
                    first_name = contactData.first_name,
                    last_name = contactData.last_name,
                    email = contactData.email,
                    alternate_email = string.IsNullOrEmpty(contactData.alternate_email) ? "" : contactData.alternate_email,
                    time_zone = string.IsNullOrEmpty(contactData.time_zone) ? "" : contactData.time_zone,
                    title = contactData.title,
                    contact_number = contactData.contact_number,
                    fax_number = contactData.fax_number,
                    company_name = contactData.company_name,
                    revenue = contactData.revenue,
                    industry = contactData.industry,
                    domain1 = contactData.domain1,
                    domain2 = contactData.domain2,
                    company_source = contactData.company_source,
                    contact_source = contactData.contact_source,
                    department = contactData.department,
                    address = contactData.address,
                    city = contactData.city,
                    state = contactData.state,
                    zip = contactData.zip,
                    country = contactData.country,
                    created_at = contactData.created_at,
                    updated_at = contactData.updated_at,
                    created_by = 0,
                    updated_by = 0,
                    team_size = contactData.team_size,
                    website = contactData.website,
                    bed_count = contactData.bed_count,
                    aum = contactData.aum,
                    type = contactData.type,
                    specialties = contactData.specialties,
                    founded_year = contactData.founded_year,
                    local_uid = contactData.local_uid,
                    campaign_contact_uid = contactData.campaign_contact_uid,
                    color_code = contactData.color_code,
                    btach_id = "BATCH Update " + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm")
                };
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("Utility", "ConvertContactToDomainObjects", ex);
                return null;
            }
        }

        /// <summary>
        /// Writes at Info level and appends the exception's full ToString, which includes its stack
        /// trace and inner exceptions.
        /// </summary>
        public static void LogExceptionMessage(string className, string methodName, Exception ex)
        {
            logger.Info("Exception in " + className + " Class " + methodName + "  : " + ex);
        }

        /// <summary>
        /// Writes a fixed dashed line at Info level as a separator in the log.
        /// </summary>
        public static void LogLine()
        {
            logger.Info("--------------------------------------------------------------------------------------------------------------------");
        }

        public static void LogMessage(string message)
        {
            logger.Info(message);
        }

        /// <summary>
        /// Opens a read stream to the ConnectionCheckUrl setting, or to the built-in Google address
        /// when that setting is missing, and reports true if the request succeeds. The stream and
        /// the WebClient are disposed before returning. Any failure, such as a timeout or an HTTP
        /// error status, is logged and gives false. The call blocks until the server answers or the
        /// request fails.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (client.OpenRead(ConfigurationManager.AppSettings["ConnectionCheckUrl"] ?? "https://www.google.com/"))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionMessage("Utilities", "CheckForInternetConnection", ex);
                return false;
            }
        }


    }
}
