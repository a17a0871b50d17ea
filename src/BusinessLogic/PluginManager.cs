/*
 * Keeps one member's local SQLite database for one campaign in step with a remote service, and
 * checks imported spreadsheet rows against it. The constructor fixes the campaign UID and member
 * id and resolves ConnectionString. Every database method opens its own short-lived connection or
 * data context on that string, so no connection is held between calls. Sync state is shared
 * through LastSyncDateTime, UserInfo and each contact's sync_status: rows are set to -1 before a
 * request, to 1 or 2 from the reply, and back to 0 by updateSyncStatus(2, null). Most methods
 * catch and log exceptions, then return false, null, an empty value or DateTime.MinValue rather
 * than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltevel.Core.Helpers;
using Caltevel.Core.Domain;
using Caltevel.Core.DAL.Managers;
using Caltevel.Core.Services.Interfaces;
using Caltevel.Core.Services;
using Caltevel.Core.DAL;
using Caltevel.Core.Excel;
using Caltevel.Core.Extensions;
using Newtonsoft.Json;
using Caltevel.Core.JSON;
using System.Data.SQLite;
using Caltevel.Core.DAL.Interfaces.Managers;
using Caltevel.Core.Model;

namespace Caltevel.Core.BusinessLogic
{
    /// <summary>
    /// One instance is bound to a single campaign UID and member id, and neither can change after
    /// construction because their setters are private. The instance is passed as this to
    /// CampaignService.FetchCampains, so that service can read its session state.
    /// </summary>
    public class PluginManager : IManager
    {
     

        /// <summary>
        /// SyncLocalUpdatedDataToServer does nothing while this is null, and SyncContactsToServer
        /// sends its Token with each POST. LogOut clears it.
        /// </summary>
        public User UserInfo { get; set; }

        /// <summary>
        /// Stays null until SaveLastSync assigns it. getUpdatedDataFromLocalDB and
        /// getUpdatedRowsCount read .Value, so they fail while it is still null.
        /// </summary>
        private DateTime? _lastSyncDateTime;

        public event EventHandler OnSyncManual;

        public DateTime? LastSyncDateTime
        {
            get
            {
                return _lastSyncDateTime;
            }
            set
            {
                _lastSyncDateTime = value;
            }
        }

        private string _campUID;

        /// <summary>
        /// Used to find the local campaign row, and sent as campaign_uid in sync requests.
        /// </summary>
        public string CampUID
        {
            get { return _campUID; }
            private set { _campUID = value; }
        }

        private int _member_Id;

        /// <summary>
        /// Stamped as created_by and updated_by on imported contacts, and sent as member_id in sync
        /// requests.
        /// </summary>
        public int MemebrId
        {
            get { return _member_Id; }
            private set { _member_Id = value; }
        }

        /// <summary>
        /// If resolving the database file throws, the exception is only logged and ConnectionString
        /// stays null. Every later database call then fails inside its own catch block.
        /// </summary>
        public PluginManager(int MemberID, string campUID)
        {
            try
            {
                _member_Id = MemberID;
                _campUID = campUID;

                // Every SQLite connection and CaltevelMainDataContext in this class is opened with
                // this value.
                ConnectionString = Utility.GetSQLiteFile(campUID, MemberID);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "PluginManager", ex);
            }
        }

        public bool _session;


        public bool Session
        {
            get { return _session; }
            set { _session = value; }
        }

        public bool _syncedProperly;

        public bool SyncedProperly
        {
            get { return _syncedProperly; }
            set { _syncedProperly = value; }
        }

        /// <summary>
        /// After this call, SyncLocalUpdatedDataToServer skips its work because UserInfo is null.
        /// SyncContactsToServer returns null because it can no longer read the token.
        /// </summary>
        public void LogOut()
        {
            this.IsLogOut = true;
            this.UserInfo = null;
        }

        /// <summary>
        /// The text is parsed with Convert.ToDateTime, which uses the current culture. Text that
        /// cannot be parsed throws FormatException. That exception is logged and LastSyncDateTime
        /// keeps its previous value.
        /// </summary>
        public void SaveLastSync(string lastSyncTime)
        {
            try
            {
                if (lastSyncTime != null)
                {
                    LastSyncDateTime = Convert.ToDateTime(lastSyncTime);
                }
                else
                {
                    // Null stands for "no recorded sync". The earliest DateTime is stored so that
                    // LastSyncDateTime has a value for callers that read .Value.
                    LastSyncDateTime = DateTime.MinValue.ToUniversalTime();
                }

            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "SaveLastSync", ex);
            }
        }

        /// <summary>
        /// Must run before getUpdatedDataFromLocalDB or getUpdatedRowsCount, which depend on
        /// LastSyncDateTime being set.
        /// </summary>
        public void ReadLastSyncTimeFromSettings()
        {
            try
            {
                string lastSyncTime = GetLastSyncTimeFromDB();
                // An empty stored value is turned into null so that SaveLastSync takes its
                // MinValue branch instead of trying to parse "".
                SaveLastSync(string.IsNullOrEmpty(lastSyncTime) ? null : lastSyncTime);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "ReadLastSyncTimeFromSettings", ex);
            }
        }

        /// <summary>
        /// Only code in the same assembly can replace it, so it normally keeps the constructor's
        /// value.
        /// </summary>
        public string ConnectionString { get; internal set; }

        public List<JsonDnc> DNCsList { get;  set; }
      

        public bool IsLogOut { get; set; }

        /// <summary>
        /// Inserts and updates go to ContactManager in a single call. A failure is logged, not
        /// rethrown, so the caller gets no sign that the save failed.
        /// </summary>
        public void SaveDataToDb(IQueryable<contact> newContacts, IQueryable<contact> updatedContacts)
        {
            try
            {
                ContactManager contactManager = new ContactManager();
                contactManager.BatchSaveAndUpdate(ConnectionString, newContacts, updatedContacts);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "SaveDataToDb", ex);
            }
        }

        /// <summary>
        /// Fetches every campaign visible to this manager and refreshes the local campaign row
        /// whose UID equals CampUID. It then refreshes that campaign's lqp row. Nothing is written
        /// when the service returns null, returns an empty list, or has no match.
        /// </summary>
        public void UpdateCampaign()
        {
            try
            {

                var campaigns = new CampaignService().FetchCampains(this);

                if (campaigns != null && campaigns.Count > 0)
                {          
                     var campaign = campaigns.Where(t => t.campaign_uid == this.CampUID).FirstOrDefault();

                     if (campaign != null)
                     {
                         CampaignManager campaignManager = new CampaignManager();
                         campaignManager.Update(ConnectionString, campaign);
                         // The row is looked up again by UID because the server's campaign object
                         // does not carry the local primary key. The lqp row needs that key as its
                         // campaign_id.
                         long campid = campaignManager.getCampIdByCampUID(ConnectionString, campaign.campaign_uid);

                         LqpManager lqpManager = new LqpManager();
                         long lqpId = lqpManager.getIdByCampID(ConnectionString, campid);
                         // Only the first lqp from the server is used. If the list is empty, First
                         // throws. By then the campaign row has already been updated, and the
                         // exception is logged.
                         lqp _lqp = campaign.lqps.First();
                         // The server ids are replaced with the local campaign id and the existing
                         // local lqp id, so Update targets the row already in this database.
                         _lqp.campaign_id = campid;
                         _lqp.id = lqpId;
                         lqpManager.Update(ConnectionString, _lqp);
                     }
                }

            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateCampaign", ex);

            }
        }

        /// <summary>
        /// Returns the dictionary keys of rows that fail any check. Each key appears at most once.
        /// If a row lacks one of the expected column names, indexing throws KeyNotFoundException.
        /// The outer catch then logs it and returns only the keys gathered so far.
        /// </summary>
        public List<int> ValidateExcel(Dictionary<int, Dictionary<string, object>> excelDataList)
        {
            List<int> rowNumbers = new List<int>();

            try
            {

                ContactManager contactManager = new ContactManager();

                // Existing emails for this campaign are loaded once before the loop and used for
                // the duplicate check on new rows.
                List<string> emails = contactManager.GetAll(ConnectionString, this.CampUID).Select(t => t.email).ToList();
                    
                // Reset for each row, so one row's update status never carries over to the next.
                bool isUpdate = false;

                foreach (var item in excelDataList)
                {
                    isUpdate = false;

                    // A row with any null cell is rejected before the other checks. This also
                    // ensures the ToString calls below never run on null.
                    if (item.Value.Values.Any(t => t == null))
                    {
                        rowNumbers.Add(item.Key);
                        continue;
                    }

                    var email = item.Value["Email"].ToString();

                    Utility.LogMessage("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");
                    Utility.LogMessage("Email : " + email);

                    // An invalid email rejects the row and skips its remaining checks.
                    if (!Utility.IsValidEmail(email) && !rowNumbers.Contains(item.Key))
                    {
                        rowNumbers.Add(item.Key);
                        continue;
                    }

                    var AlternateEmail = item.Value["AlternateEmail"].ToString();
                    var Website = item.Value["Website"].ToString();
                    var CompanyName = item.Value["CompanyName"].ToString();

                    Utility.LogMessage("Alternate Email : " + AlternateEmail);
                    Utility.LogMessage("Website : " + Website);
                    Utility.LogMessage("Company Name : " + CompanyName);

                    Utility.LogMessage("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");

                    // Each numeric column is tried separately, so every format error is logged
                    // even when the row has already been rejected. The Contains checks keep the
                    // key from being added twice. Convert uses the current culture, and an empty
                    // cell also fails. For example, TeamSize "12.0" throws in ToInt32, and Revenue
                    // "" throws in ToDecimal.
                    try
                    {
                        Convert.ToDecimal(item.Value["Revenue"].ToString());
                    }
                    catch (Exception ex)
                    {
                        if (!rowNumbers.Contains(item.Key))
                        {
                            rowNumbers.Add(item.Key);
                        }

                        Utility.LogExceptionMessage("PluginManager", "ValidateExcel Method : \t (" + item.Value["Revenue"].ToString() + ")\t Revenue format is wrong \r\n", ex);
                    }

                    try
                    {
                        Convert.ToInt32(item.Value["TeamSize"].ToString());
                    }
                    catch (Exception ex)
                    {
                        if (!rowNumbers.Contains(item.Key))
                        {
                            rowNumbers.Add(item.Key);
                        }

                        Utility.LogExceptionMessage("PluginManager", "ValidateExcel Method : \t (" + item.Value["TeamSize"].ToString() + ")\t team size format is wrong \r\n", ex);
                    }

                    try
                    {
                        Convert.ToInt32(item.Value["BedCount"].ToString());
                    }
                    catch (Exception ex)
                    {
                        if (!rowNumbers.Contains(item.Key))
                        {
                            rowNumbers.Add(item.Key);
                        }

                        Utility.LogExceptionMessage("PluginManager", "ValidateExcel Method : \t (" + item.Value["BedCount"].ToString() + ")\t bed count format is wrong \r\n", ex);
                    }

                    try
                    {
                        Convert.ToInt32(item.Value["Aum"].ToString());
                    }
                    catch (Exception ex)
                    {
                        if (!rowNumbers.Contains(item.Key))
                        {
                            rowNumbers.Add(item.Key);
                        }

                        Utility.LogExceptionMessage("PluginManager", "ValidateExcel Method : \t (" + item.Value["Aum"].ToString() + ")\t aum format is wrong \r\n", ex);
                    }

                    // A non-empty campaign_contact_uid marks the row as an edit of a contact the
                    // server already has. Such a row skips the duplicate check, because its own
                    // email is expected to be in the list already.
                    if (!string.IsNullOrEmpty(item.Value["campaign_contact_uid"].ToString()))
                    {
                        isUpdate = true;
                    }

                    if (!isUpdate)
                    {
                        if (emails.Any(t => string.Equals(t, email, StringComparison.OrdinalIgnoreCase)))
                        {
                            Utility.LogMessage("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                            Utility.LogMessage("Duplicate Email found while adding new contact : " + email);
                            Utility.LogMessage("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

                            if (!rowNumbers.Contains(item.Key))
                            {
                                rowNumbers.Add(item.Key);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "ValidateExcel", ex);

            }

            return rowNumbers;
        }

        /// <summary>
        /// Replaces the local dnc table with the entries carried by the fetched campaigns. The
        /// table is wiped only once a campaign with at least one entry is found. If no campaign has
        /// entries, or the fetch returns nothing, the existing local entries stay untouched.
        /// </summary>
        public void UpdateDNCs(string campUID)
        {
            try
            {
                List<campaign> campaigns = new CampaignService().FetchCampains(this);

                IDncManager dncManager = new DncManager();

                if (campaigns != null && campaigns.Count > 0)
                {
                    // Ensures the DELETE runs only once, so entries from several campaigns add up
                    // instead of each campaign erasing the previous one's.
                    bool dncsCleared = false;
                    foreach (campaign Campaign in campaigns)
                    {
                        var dncs = Campaign.dncs;
                        if (dncs != null && dncs.Count > 0)
                        {
                            if (!dncsCleared)
                            {
                                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                                {
                                    context.Database.ExecuteSqlCommand("DELETE FROM dnc");
                                }
                                dncsCleared = true;
                            }

                            dncManager.SaveAll(ConnectionString, dncs.AsQueryable());

                            // The id comes from the campUID parameter, not from each fetched
                            // campaign. It is therefore the same id on every pass of the loop.
                            long campid = new CampaignManager().getCampIdByCampUID(ConnectionString, campUID);
                       
                            dncManager.updateCampId(ConnectionString, campid);

                            long lastId = dncManager.GetLastId(ConnectionString);

                            Utility.LogMessage("DNC Last ID " + lastId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateDNCs", ex);
            }
        }

        /// <summary>
        /// Reads LastSyncDateTime.Value. When that is null, the call throws
        /// InvalidOperationException, which is caught here, and the method returns null. The limit
        /// is passed straight through to ContactManager.
        /// </summary>
        public List<contact> getUpdatedDataFromLocalDB(int pageinatationLimit)
        {
            try
            {
                ContactManager contactManager = new ContactManager();
                return contactManager.GetLocalDataGreaterThanLastSyncTime(this.ConnectionString, this.LastSyncDateTime.Value, pageinatationLimit);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "getUpdatedDataFromLocalDB", ex);
                return null;
            }
        }

        /// <summary>
        /// Sends edited contacts to the server with PUT and saves back the ones the server
        /// accepted. An empty list or a missing UserInfo makes it do nothing.
        /// </summary>
        public void SyncLocalUpdatedDataToServer(List<contact> Updatedcontacts)
        {
            try
            {
                List<long> updatedIDS = new List<long>();
                if (Updatedcontacts.Count > 0 && this.UserInfo != null)
                {


                    updatedIDS.AddRange(Updatedcontacts.Select(o => o.id));

                    string idsString = string.Join(",", updatedIDS);

                    Utility.LogMessage("Ids to update :" + idsString);

                    // The rows are set to -1 before the request, marking them as in flight. Rows
                    // that never get a successful reply keep -1 in the database until
                    // updateSyncStatus(2, null) resets them to 0.
                    this.updateSyncStatus(-1, idsString);


                    ISyncService syncService = new SyncService();

                    List<contact> conts = new List<contact>();

                    foreach (var item in Updatedcontacts)
                    {
                        conts.Add(Utility.ConvertContactToDomainObjects(item));
                    }

                    // The contacts are converted to domain objects and wrapped with the member id
                    // and campaign UID before being sent.
                    List<ContactInfo> syncedData = syncService.SyncContacts(conts.ToJsonPostContact(this.MemebrId, CampUID), UserInfo.Token, HttpMethod.PUT);

                    List<contact> successContacts = new List<contact>();

                    if (syncedData != null && syncedData.Count > 0)
                    {
                        foreach (ContactInfo item in syncedData)
                        {
                            // Replies are paired with the sent contacts by local_uid. A reply
                            // whose local_uid matches none of them is ignored.
                            contact cont = Updatedcontacts.Where(t => t.local_uid == item.local_uid).FirstOrDefault();

                            if (cont != null)
                            {
                                // Status 2 is set only in memory. Only replies that carry a
                                // campaign_contact_uid and report success become 1 and are
                                // written.
                                cont.sync_status = 2;
                                if (!String.IsNullOrEmpty(item.campaign_contact_uid))
                                {
                                    cont.color_code = item.color_code;
                                    if (item.success)
                                    {
                                        cont.sync_status = 1;                                       
                                        successContacts.Add(cont);
                                        // This runs inside the loop with the growing list, so
                                        // earlier successes are written again. With three
                                        // successful replies, the saves cover one, then two, then
                                        // three contacts.
                                        this.SaveDataToDbBasedOnLocalUID(null, successContacts.AsQueryable());
                                    }
                                }
                              
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "SyncLocalUpdatedDataToServer", ex);
            }

        }

        /// <summary>
        /// Returns DateTime.MinValue when the lookup throws, so the caller sees the same value it
        /// would get from the earliest possible date.
        /// </summary>
        public DateTime MaxDNCreatedAt()
        {
            try
            {
                IDncManager dncManager = new DncManager();
               return dncManager.GetMaxCreatedAt(ConnectionString);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "MaxDNCreatedAt", ex);
                return DateTime.MinValue;
            }
        }


        /// <summary>
        /// Only an existing last_sync_time row is updated. If that row is missing, zero rows change
        /// and nothing is stored. Null is stored as an empty string, which
        /// ReadLastSyncTimeFromSettings later treats as no sync.
        /// </summary>
        public void UpdateLastSyncTime(string Datetime)
        {
            try
            {
                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    string query = "Update local_settings set value=@value where name = 'last_sync_time'";

                    context.Database.ExecuteSqlCommand(query, new SQLiteParameter("@value", Datetime ?? string.Empty));
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateLastSyncTime", ex);
            }
        }


        /// <summary>
        /// Uses the same pattern as UpdateLastSyncTime, but for the user_token row. Null is stored
        /// as an empty string.
        /// </summary>
        public void UpdateUserToken(string user_token)
        {
            try
            {
                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    string query = "Update local_settings set value=@value where name = 'user_token'";

                    context.Database.ExecuteSqlCommand(query, new SQLiteParameter("@value", user_token ?? string.Empty));
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateLastSyncTime", ex);
            }
        }

        /// <summary>
        /// Returns null when no user_token row exists or the read fails. A token stored as empty by
        /// UpdateUserToken(null) comes back as "" rather than null.
        /// </summary>
        public string GetUserToken()
        {
            try
            {
                string user_token = null;

                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    var sql = "SELECT value from local_settings where name = 'user_token'";

                    connection.Open();

                    var cmd = new SQLiteCommand(sql, connection);

                    SQLiteDataReader reader = cmd.ExecuteReader();

                    // If several rows match, each one overwrites the last, so the final row read
                    // wins.
                    while (reader.Read())
                    {
                        user_token = reader[0].ToString();
                    }

                    Utility.LogMessage("User Token read from DB");

                    reader.Close();

                    connection.Close();
                }

                return user_token;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateLastSyncTime", ex);

                return null;
            }
        }

        /// <summary>
        /// Returns null when the row is missing or the read fails. ReadLastSyncTimeFromSettings
        /// treats that the same as an empty value.
        /// </summary>
        public string GetLastSyncTimeFromDB()
        {
            string lastsync = null;
            try
            {
                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    var sql = "SELECT value from local_settings where name = 'last_sync_time'";

                    connection.Open();

                    var cmd = new SQLiteCommand(sql, connection);

                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        lastsync = reader[0].ToString();
                    }

                    reader.Close();

                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "GetLastSyncTimeFromDB", ex);
            }

            return lastsync;
        }


        /// <summary>
        /// Returns true when some dnc row's company_name matches after trimming and lowercasing.
        /// For example, " Acme Ltd " becomes "acme ltd" and matches a stored "ACME Ltd". A null
        /// argument throws inside the try, so the method returns false.
        /// </summary>
        public Boolean ValidateCompanyDNC(string company_name)
        {
            bool isDNC = false;

            try
            {
                company_name = company_name.Trim().ToLower();

                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    // Both sides are lowercased: the parameter in .NET and the column with
                    // SQLite's lower(). Only the company name is bound as a parameter.
                    var sql = "select count(*) as count from dnc where lower(company_name) = @company_name ;";

                    Utility.LogMessage("DNC check query : \r\n " + sql);

                    connection.Open();

                    var cmd = new SQLiteCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@company_name", company_name);

                    SQLiteDataReader reader = cmd.ExecuteReader();

                    int cmpcnt = 0;

                    while (reader.Read())
                    {
                        cmpcnt = Convert.ToInt32(reader[0]);
                    }

                    // COUNT(*) always returns exactly one row, so cmpcnt holds the number of
                    // matching dnc rows.
                    if (cmpcnt > 0)
                    {
                        isDNC = true;
                        Utility.LogMessage("Contact is in DNC!!!!!!!!!!!!!!");
                        Utility.LogMessage("Email is is DNC :" + company_name);
                    }

                    reader.Close();

                    connection.Close();

                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "ValidateCompanyDNC", ex);
            }

            return isDNC;
        }

        /// <summary>
        /// Returns true when the trimmed, lowercased website equals a dnc row's website, or when
        /// its derived domain equals a dnc row's website_domain. A null argument throws inside the
        /// try and yields false.
        /// </summary>
        public Boolean ValidateWebsiteDNC(string website)
        {
            bool isDNC = false;

            try
            {
                website = website.Trim().ToLower();
                string website_domain = string.Empty;

                if (website != "")
                {
                    // The derived domain is used only when the website is non-empty. A result of
                    // "invalid" is treated as no domain at all.
                    website_domain = DncEqualsExtension.getDomain(website).Trim().ToLower();

                    if (website_domain == "invalid")
                    {
                        website_domain = "";
                    }
                }

                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    var sql = "select count(*) as count from dnc where lower(website) = @website or lower(website_domain) = @website_domain ;";

                    Utility.LogMessage("DNC check query : \r\n " + sql);

                    connection.Open();

                    var cmd = new SQLiteCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@website", website ?? string.Empty);
                    cmd.Parameters.AddWithValue("@website_domain", website_domain);

                    SQLiteDataReader reader = cmd.ExecuteReader();

                    int cmpcnt = 0;

                    while (reader.Read())
                    {
                        cmpcnt = Convert.ToInt32(reader[0]);
                    }

                    if (cmpcnt > 0)
                    {
                        isDNC = true;
                        Utility.LogMessage("Contact is in DNC!!!!!!!!!!!!!!");
                        Utility.LogMessage("Email is is DNC :" + website);
                    }

                    reader.Close();

                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "ValidateWebsiteDNC", ex);
            }

            return isDNC;
        }

        /// <summary>
        /// Returns true when the email matches a dnc row's email exactly, or when the domain
        /// derived from it matches a row's website_domain. A single domain-level entry can
        /// therefore flag every address at that domain.
        /// </summary>
        public Boolean ValidateEmailDNC(string email)
        {
            bool isDNC = false;

            try
            {
                email = email.Trim().ToLower();
                string domain_name = string.Empty;

                if (email != "")
                {
                    // The domain is derived only for a non-empty email. A result of "invalid" is
                    // cleared, the same way as in ValidateWebsiteDNC.
                    domain_name = DncEqualsExtension.getdomainNameByEmail(email).Trim().ToLower();

                    if (domain_name == "invalid")
                    {
                        domain_name = "";
                    }
                }

                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    var sql = "select count(*) as count from dnc where lower(email) = @email or lower(website_domain) = @domain_name ;";

                    Utility.LogMessage("DNC check query : \r\n " + sql);

                    connection.Open();

                    var cmd = new SQLiteCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@email", email ?? string.Empty);
                    cmd.Parameters.AddWithValue("@domain_name", domain_name);

                    SQLiteDataReader reader = cmd.ExecuteReader();

                    int cmpcnt = 0;

                    while (reader.Read())
                    {
                        cmpcnt = Convert.ToInt32(reader[0]);
                    }

                    if (cmpcnt > 0)
                    {
                        isDNC = true;
                        Utility.LogMessage("Contact is in DNC!!!!!!!!!!!!!!");
                        Utility.LogMessage("Email is is DNC :" + email);
                    }

                    reader.Close();

                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "ValidateEmailDNC", ex);
            }

            return isDNC;
        }

        /// <summary>
        /// Turns spreadsheet rows into contacts for this campaign and saves them in one batch. Rows
        /// with a campaign_contact_uid become updates, and all others become new contacts. The
        /// single save comes after the loop, so one row that throws aborts the whole batch.
        /// </summary>
        public void ConvertLocalExcelDatatoContactAndSave(Dictionary<int, Dictionary<string, object>> excelData)
        {
            try
            {
                CampaignManager campaignManager = new CampaignManager();
                List<contact> unsyncedContactsToDB = new List<contact>();
                List<contact> updatedContactsToDB = new List<contact>();

                Utility.LogMessage("Campaign UID while inserting data to local DB :" + this.CampUID);

                // The local campaign id is looked up once and stamped on every contact in the
                // batch.
                long campid = campaignManager.getCampIdByCampUID(ConnectionString, this.CampUID);

                Utility.LogMessage("campaign_id while inserting data to local DB :" + campid);

                // Given only to new contacts: two colour values joined by "|".
                string initialcolorcode = "#FFFFFE|" + "#FF0000";

                foreach (KeyValuePair<int, Dictionary<string, object>> item in excelData)
                {
                    bool isNew = true;
                    // The ?. makes a null cell count as a new contact. A missing
                    // campaign_contact_uid key still throws.
                    if (!string.IsNullOrEmpty(item.Value["campaign_contact_uid"]?.ToString()))
                    {
                        isNew = false;

                    }

                    // The row dictionary is round-tripped through JSON so that its column names
                    // bind to ExcelObject properties by name.
                    var str = JsonConvert.SerializeObject(item.Value);

                    ExcelObject excelObj = JsonConvert.DeserializeObject<ExcelObject>(str);

                    if (excelObj != null)
                    {
                        var cont = Utility.ConvertToDomainObjects(excelObj);
                        cont.campaign_id = campid;
                        cont.updated_by = this.MemebrId;
                        cont.updated_at = DateTime.UtcNow;

                        if (isNew)
                        {
                            // New contacts always start with soft_delete 0, whatever the sheet
                            // says.
                            if (cont.soft_delete == 1)
                            {
                                cont.soft_delete = 0;
                            }
                            cont.created_by = this.MemebrId;
                            cont.color_code = initialcolorcode;
                            // The batch id has minute resolution and is computed for each row. A
                            // single import usually shares one value, but a run that crosses a
                            // minute boundary produces two.
                            cont.btach_id = "BATCH CREATE " + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm");
                            cont.created_at = DateTime.UtcNow;
                            cont.lead_status_value = "0";
                            cont.draft = "0";
                            cont.first_response = "";
                            cont.second_response = "";
                            unsyncedContactsToDB.Add(cont);
                        }
                        else
                        {
                            cont.campaign_contact_uid = excelObj.campaign_contact_uid;
                            // Updated rows get sync_status 0 and a fresh updated_at. Their server
                            // UID is taken from the sheet.
                            cont.sync_status = 0;
                            cont.btach_id = "BATCH UPDATE " + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm");

                            // The lead status is filled in with "0" only when the sheet leaves it
                            // null, so an existing value is kept.
                            if (excelObj.lead_status_value == null)
                            {
                                cont.lead_status_value = "0";
                            }

                            updatedContactsToDB.Add(cont);
                        }

                    }


                }

                Utility.LogMessage("SaveDataToDb in Method ConvertLocalExcelDatatoContactAndSave");
                this.SaveDataToDb(unsyncedContactsToDB.AsQueryable(), updatedContactsToDB.AsQueryable());
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "ConvertLocalExcelDatatoContactAndSave", ex);
            }
        }

        /// <summary>
        /// Runs the caller's query and returns the first column of every row as text. The result is
        /// an empty list when there are no rows, and null when the query fails.
        /// </summary>
        public List<string> DBValidateQuries( string query)
        {
            try
            {
                List<string> InvalidIds = new List<string>();

                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    Utility.LogMessage("query : " + query);

                    connection.Open();

                    var cmd = new SQLiteCommand(query, connection);

                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        InvalidIds.Add(reader[0].ToString());
                    }

                    reader.Close();

                    connection.Close();

                }

                return InvalidIds;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "DBValidateQuries", ex);

                return null;
            }
        }

        /// <summary>
        /// Expects each row to hold an integer id in column 0 and another in column 2, and reports
        /// the larger of the two. For example, a row (14, …, 9) yields "14". A NULL in either id
        /// column makes Convert throw, and the whole result becomes null.
        /// </summary>
        public List<string> CrossEmailValidation(string  query)
        {
            try
            {
                List<string> InvalidIds = new List<string>();

                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    Utility.LogMessage("query : " + query);

                    connection.Open();

                    var cmd = new SQLiteCommand(query, connection);

                    SQLiteDataReader reader = cmd.ExecuteReader();
                    int id1 = 0;
                    int id2 = 0;
                    string invalidid = string.Empty;
                    while (reader.Read())
                    {                       
                        id1 = Convert.ToInt32(reader[0]);
                        id2 = Convert.ToInt32(reader[2]);

                        if (id1 > id2)
                        {
                            invalidid = id1.ToString();
                        }
                        else
                        {
                            invalidid = id2.ToString();
                        }
                        Utility.LogMessage("Invalid Id : " + invalidid);
                        InvalidIds.Add(invalidid);
                    }

                    reader.Close();

                    connection.Close();

                }

                return InvalidIds;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "DBValidateQuries", ex);

                return null;
            }
        }

        /// <summary>
        /// Expects rows ordered so that equal emails in column 1 sit next to each other. The first
        /// row of each run is kept and the ids of the rows after it are returned. For example, (5,
        /// "a@x"), (8, " A@x"), (9, "b@x") gives ["8"], because emails are compared after
        /// lowercasing and trimming.
        /// </summary>
        public List<string> GetDuplicateIds(string query)
        {
            try
            {
                List<string> InvalidIds = new List<string>();

                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    Utility.LogMessage("query : " + query);

                    connection.Open();

                    var cmd = new SQLiteCommand(query, connection);

                    SQLiteDataReader reader = cmd.ExecuteReader();

                    string currentemail = string.Empty;

                    while (reader.Read())
                    {
                        string email = reader[1].ToString().ToLower().Trim();

                        if(currentemail != email)
                        {
                            currentemail = email;
                        }
                        else
                        {
                            InvalidIds.Add(reader[0].ToString());
                        }
                    }

                    reader.Close();

                    connection.Close();

                }

                return InvalidIds;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "GetDuplicateIds", ex);

                return null;
            }
        }

        /// <summary>
        /// Sets is_valid to 0 for a comma-separated id list. For example, "8,14" produces "where id
        /// in (8,14)".
        /// </summary>
        public void UpdateValididty(string invalidIdsString)
        {
            try
            {
                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    string query = "Update contacts set is_valid ='" + 0 + "' where id in (" + invalidIdsString + ") ; ";

                    Utility.LogMessage("Update Validity Query : " + query);

                    context.Database.ExecuteSqlCommand(query);
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateValididty", ex);
            }
        }

        /// <summary>
        /// Soft-deletes only invalid rows that the server has never assigned a UID. Invalid rows
        /// already known to the server stay visible. This relies on is_valid having been set first,
        /// for example by UpdateValididty.
        /// </summary>
        public void UpdateSoftDelete()
        {
            try
            {
                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    string query = "update contacts set soft_delete = 1 where campaign_contact_uid is null and is_valid = 0 ;";

                    Utility.LogMessage("Update Soft Delete Query : " + query);

                    context.Database.ExecuteSqlCommand(query);
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateSoftDelete", ex);
            }
        }

        /// <summary>
        /// Overwrites every contact's local_uid with "EXCEL" followed by its id, so id 42 becomes
        /// "EXCEL42". The sync methods pair server replies with contacts by this value.
        /// </summary>
        public void UpdateLocalUID()
        {
            try
            {
                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    string query = "update contacts set local_uid  = 'EXCEL' || id  ; ";

                    context.Database.ExecuteSqlCommand(query);
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateLocalUID", ex);

            }
        }

        /// <summary>
        /// Gives every contact the same "BATCH First" id with a minute-resolution UTC time. This
        /// overwrites any per-row CREATE or UPDATE batch id.
        /// </summary>
        public void UpdateBatchId()
        {
            try
            {
                string batch = "BATCH First " + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm");

                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    string query = "update contacts set btach_id  = '" + batch + "'; ";

                    context.Database.ExecuteSqlCommand(query);
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "UpdateBatchId", ex);

            }
        }

        /// <summary>
        /// Has three modes. With an id list, it writes the given status to those rows. With no ids
        /// and status 1, it marks every contact as synced. With no ids and status 2, it resets rows
        /// left at 2 or -1 back to 0 so they are picked up again. Any other status without ids
        /// leaves the query empty.
        /// </summary>
        public void updateSyncStatus(int sync_status, string idsString)
        {
            try
            {
                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    string query = string.Empty;
                    if (idsString != null)
                    {
                       query = "Update contacts set sync_status ='" + sync_status + "' where id in (" + idsString + ")";
                    }
                    else
                    {
                        if (sync_status == 1)
                        {
                            query = "Update contacts set sync_status = " + sync_status + " ; ";
                        }

                        if (sync_status == 2)
                        {
                            string datetime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                            // Rows put back to 0 also get the current UTC time as updated_at.
                            query = "Update contacts set sync_status = '0',updated_at = '" + datetime + "'  where sync_status in (2,-1) ; ";
                        }
                    }
                    Utility.LogMessage("UUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUU      Udpate contact sync status query   UUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUU");
                    Utility.LogMessage("Update query : " + query);
                    Utility.LogMessage("UUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUU      Udpate contact sync status query   UUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUU");
                    context.Database.ExecuteSqlCommand(query);
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "updateSyncStatus", ex);
            }
        }

        /// <summary>
        /// Posts up to pageinatationLimit contacts that are valid, unsynced (status 0) and unknown
        /// to the server, taking the highest ids first. It then saves the replies. A limit of 0
        /// selects nothing and sends no request.
        /// </summary>
        public void getUnsyncedDataFromLocalDB(int pageinatationLimit)
        {
            try
            {
                List<long> idsList = new List<long>();

                ContactManager contactManager = new ContactManager();

                List<contact> contacts = contactManager.GetAll(ConnectionString).OrderByDescending(o => o.id).Where(t => t.campaign_contact_uid == null && t.is_valid==1 && t.sync_status == 0).Take(pageinatationLimit).ToList();

                List<contact> successcontactlist = new List<contact>();

                Utility.LogMessage("Unsync get count with limit " + pageinatationLimit + " is " + contacts.Count);

                if (contacts.Count > 0)
                {
                    idsList.AddRange(contacts.Select(o => o.id));

                    string idsString = string.Join(",", idsList);


                    Utility.LogMessage("Ids to update :" + idsString);
                    
                    // The selected rows are marked -1 before the POST, so an overlapping call does
                    // not select them again while it filters on status 0.
                    this.updateSyncStatus(-1, idsString);

                    // SyncContactsToServer returns null on failure. AddRange(null) then throws,
                    // which is caught below, and the rows stay at -1.
                    successcontactlist.AddRange(this.SyncContactsToServer(contacts));
                    this.SaveDataToDbBasedOnLocalUID(null, successcontactlist.AsQueryable());
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "getUnsyncedDataFromLocalDB", ex);
            }
        }

        //Prepare contacts
        private List<contact> PrepareContacts(List<contact> conts)
        {
            // Builds fresh copies that carry only the fields listed below. Any field not assigned
            // here, such as sync_status, keeps its default in the request.
            List<contact> jsonContacts = new List<contact>();
            try
            {
                foreach (contact item in conts)
                {

                    contact c = new contact();

                    c.created_at = item.created_at;
                    c.updated_at = item.updated_at;
                    c.id = item.id;
                    c.server_contact_id = item.server_contact_id;
                    c.first_name = item.first_name;
                    c.last_name = item.last_name;
                    c.email = item.email;
                    c.alternate_email = item.alternate_email;
                    c.time_zone = item.time_zone;
                    c.title = item.title;
                    c.company_name = item.company_name;
                    c.revenue = item.revenue;
                    c.team_size = item.team_size;
                    c.industry = item.industry;
                    c.website = item.website;
                    c.company_source = item.company_source;
                    c.contact_source = item.contact_source;
                    c.domain1 = item.domain1;
                    c.domain2 = item.domain2;
                    c.address = item.address;
                    c.city = item.city;
                    c.state = item.state;
                    c.zip = item.zip;
                    c.country = item.country;
                    c.contact_number = item.contact_number;
                    c.fax_number = item.fax_number;
                    c.created_by = item.created_by;
                    c.updated_by = item.updated_by;
                    c.campaign_id = item.campaign_id;
                    c.campaign_contact_uid = item.campaign_contact_uid;
                    c.local_uid = item.local_uid;
                    c.aum = item.aum;
                    c.bed_count = item.bed_count;
                    c.department = item.department;
                    c.founded_year = item.founded_year;
                    c.color_code = item.color_code;
                    c.type = item.type;
                    c.specialties = item.specialties;
                    c.is_valid = item.is_valid;
                    c.soft_delete = item.soft_delete;
                    // Clearing the campaign reference keeps the related campaign object out of the
                    // serialized request.
                    c.campaign = null;

                    jsonContacts.Add(c);
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "PrepareContacts", ex);
            }

            return jsonContacts;
        }

        //Sync contacts to the server
        private List<contact> SyncContactsToServer(List<contact> contacts)
        {
            // POSTs the contacts and updates the in-memory objects from each reply, matched by
            // local_uid. A reply with a server UID copies that UID and the colour, and ends at 1
            // if it succeeded or 2 if not. A reply without a UID marks the contact invalid and
            // soft-deleted. Every matched contact is returned, not only the successful ones.
            try
            {

                SyncService syncService = new SyncService();

                List<contact> successContacts = new List<contact>();

                JsonPostContact requestObj = new JsonPostContact();
                requestObj.ContactJsonObject = new JsonContact();

                requestObj.ContactJsonObject.campaign_uid = this.CampUID;
                requestObj.ContactJsonObject.member_id = this.MemebrId.ToString();
                requestObj.ContactJsonObject.Contacts = this.PrepareContacts(contacts);                

                // Reading the token throws while UserInfo is null. That exception is caught below,
                // and the method returns null.
                List<ContactInfo> syncedData = syncService.SyncContacts(requestObj, this.UserInfo.Token, HttpMethod.POST);

                if (syncedData != null && syncedData.Count > 0)
                {
                    foreach (ContactInfo item in syncedData)
                    {
                        contact cont = contacts.Where(t => t.local_uid == item.local_uid).FirstOrDefault();

                        if (cont != null)
                        {
                            cont.sync_status = 2;

                            if (!String.IsNullOrEmpty(item.campaign_contact_uid))
                            {
                                cont.campaign_contact_uid = item.campaign_contact_uid;
                                cont.color_code = item.color_code;
                                if (item.success)
                                {
                                    cont.sync_status = 1;
                                }
                            }
                            else
                            {
                                cont.is_valid = 0;
                                cont.soft_delete = 1;
                            }

                            successContacts.Add(cont);
                        }

                    }
                }

                return successContacts;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "SyncContacts", ex);

                return null;
            }
        }

        //Save data into DB based on the local uid.
        public void SaveDataToDbBasedOnLocalUID(IQueryable<contact> newContacts, IQueryable<contact> updatedContacts)
        {
            try
            {
                // Sync callers pass null for the new-contact set and only the contacts to update
                // by local_uid. Failures are logged, not rethrown.
                ContactManager contactManager = new ContactManager();
                contactManager.BatchSaveAndUpdateBasedOnLocalUID(ConnectionString, newContacts, updatedContacts);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "SaveDataToDb", ex);
            }
        }

        /// <summary>
        /// Returns true when a contact the server already knows (one with a campaign_contact_uid)
        /// has the value as its email or alternate email. Unsynced contacts are ignored. An error
        /// returns false.
        /// </summary>
        public Boolean CheckEmailInDB(string emailValue)
        {
            Boolean status = false;
            try
            {
                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    List<contact> containedContacts = context.Contacts.Where(t => (t.email == emailValue || t.alternate_email == emailValue) && t.campaign_contact_uid != null).ToList();

                    Utility.LogMessage("DUPLICATE VALUE CHECK WHILE UDPATING EMAIL OR ALTERNATE EMAIL");

                    if (containedContacts.Count > 0 )
                    {
                        status = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "CheckEmailInDB", ex);

            }

            return status;
        }

        /// <summary>
        /// Reads one column of the contact with the given server UID. A NULL column or no matching
        /// row both give "", and a failed read gives null.
        /// </summary>
        public string getContactValueByContactUID(string columnName, string contactUID)
        {
            try
            {
                string updatedvalue = string.Empty;

                using (var connection = new SQLiteConnection(ConnectionString))
                {

                    // columnName is placed into the SQL text itself, so it must be an actual
                    // contacts column. Only contactUID is bound as a parameter.
                    var sql = "select ifnull(" + columnName + ",'') as value from contacts where campaign_contact_uid = @contactUID; ";

                    Utility.LogMessage("query : " + sql);

                    connection.Open();

                    var cmd = new SQLiteCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@contactUID", contactUID ?? string.Empty);

                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        updatedvalue = reader["value"].ToString();
                    }

                    reader.Close();

                    connection.Close();

                }

                return updatedvalue;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "getContactByContactUID", ex);
                return null;
            }

        }

        /// <summary>
        /// Records one sync run in sync_status and returns its duration as hh:mm:ss. For example,
        /// 10:00:00 to 10:02:05 returns "00:02:05". The hh part holds hours without days, so a
        /// 25-hour run shows "01". The duration is computed first, so it is returned even when the
        /// insert fails.
        /// </summary>
        public string SyncStatusInsert(string sync_type, DateTime start_time, DateTime end_time, int sync_status)
        {
            string totalsyncTime = string.Empty;
            try
            {

                TimeSpan timeDiff = end_time - start_time;

                totalsyncTime = timeDiff.ToString(@"hh\:mm\:ss");

                string starttime = start_time.ToString("yyyy-MM-dd HH:mm:ss");

                string endtime = end_time.ToString("yyyy-MM-dd HH:mm:ss");

                string created_at = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

                string updated_at = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

                using (CaltevelMainDataContext context = new CaltevelMainDataContext(ConnectionString))
                {
                    // post_data_count and email_sent are always written as 0. The timestamps are
                    // built with custom formats, whose ':' follows the current culture's time
                    // separator. Only sync_type is passed as a parameter.
                    string query = "insert into sync_status(sync_type,start_time,end_time,total_time,status,post_data_count,email_sent,created_at,updated_at) " +
                                   " values(@sync_type, '" + starttime + "', '" + endtime + "', '" + totalsyncTime + "',"+ sync_status + ", 0, 0, '" + created_at + "', '" + updated_at + "') ;";

                    context.Database.ExecuteSqlCommand(query, new SQLiteParameter("@sync_type", sync_type ?? string.Empty));
                }
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "SyncStatusInsert", ex);
            }

            return totalsyncTime;
        }

        /// <summary>
        /// Counts contacts changed after LastSyncDateTime, using this instance's connection string.
        /// It returns 0 when the count fails, including when LastSyncDateTime is still null.
        /// </summary>
        public decimal getUpdatedRowsCount(PluginManager pluginManager)
        {
            try
            {
              
                 ContactManager contactManager = new ContactManager();
                 return contactManager.GetLocalUpdatedDataGreaterThanLastSyncTimeCount(this.ConnectionString, this.LastSyncDateTime.Value);
                 
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("PluginManager", "checkUpdatedRowsCount", ex);
            }

            return decimal.Zero;

        }
    }
}
