/*
 * Reads and writes contacts in the local SQLite database through Entity Framework, with each
 * public method opening its own CaltevelMainDataContext from the given connection string. The batch
 * methods merge incoming contacts: each one is matched to a stored row by campaign_contact_uid or
 * by local_uid, the stored row is overwritten through UpdateContact, unmatched items are added,
 * and a single SaveChanges commits everything. The query methods return deferred IQueryable
 * results and leave their context open so the caller can enumerate them. The sync methods select
 * unsynced rows changed after a given time, either one page at a time or as a count. Every method
 * catches and logs its own exceptions and returns null, 0 or nothing instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltevel.Core.Domain;
using Caltevel.Core.DAL.Interfaces.Managers;
using Caltevel.Core.Helpers;
using System.Data.SQLite;
using System.Data.SqlClient;

namespace Caltevel.Core.DAL.Managers
{
    public class ContactManager : IContactManager
    {
        /// <summary>
        /// Inserts newContacts as they are and merges updatedContacts into rows that share the same
        /// campaign_contact_uid. Any updated item with no matching row is inserted instead. All
        /// inserts and changes are written by one SaveChanges at the end, so an exception there
        /// loses the whole batch; it is logged and not rethrown.
        /// </summary>
        public void BatchSaveAndUpdate(string connectionString, IQueryable<contact> newContacts, IQueryable<contact> updatedContacts)
        {
            try
            {
                Utility.LogLine();
                // Count() runs the source query each time it is called, so newContacts is
                // evaluated here, again at the emptiness check, and again when it is enumerated
                // and added.
                Utility.LogMessage("New cotacts count :" + (newContacts != null ? newContacts.Count() : 0));
                Utility.LogMessage("Update cotacts count :" + (updatedContacts != null ? updatedContacts.Count() : 0));
                Utility.LogLine();

                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    // Only a running position for the log lines; it does not affect what is saved.
                    int index = 1;
                    if (newContacts != null && newContacts.Count() > 0)
                    {

                        Utility.LogMessage("XXXXXXXXXXXXXXXXXXXXXXXXXXXX New Contacts List XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
                        foreach (var item in newContacts)
                        {
                            Utility.LogMessage("New Contact " + index + " Name :  " + item.first_name + " Email :" + item.email + " Aum :" + item.aum + " Bed Count:" + item.bed_count + " Campaign ID :" + item.campaign_id + " campaign_contact_uid :" + item.campaign_contact_uid + " ID :" + item.id + " Local UID :" + item.local_uid + " Revenue :" + item.revenue + " Team Size :" + item.team_size + " Created By : " + item.created_by + " Created At :" + item.created_at);
                            index = index + 1;
                        }

                        // The loop leaves index one past the last item, so subtracting one gives
                        // the number of items logged. For example, three contacts take index from
                        // 1 to 4, and the total logged is 3.
                        index = index - 1;
                        Utility.LogMessage("XXXXXXXXXXXXXXXXXXXXXXXXXXXX Total New Contacts Added = " + index + " XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX\r\n");
                        // AddRange marks every item as Added, so each one becomes a new row on
                        // SaveChanges, even if a row with the same campaign_contact_uid already
                        // exists.
                        dbContext.Contacts.AddRange(newContacts);
                    }

                    if (updatedContacts != null)
                    {
                        foreach (var item in updatedContacts)
                        {
                            // A null result means no row has this campaign_contact_uid, or the
                            // lookup threw and was logged. In both cases the item is queued as a
                            // new row. A found row is tracked by dbContext, so the fields copied
                            // into it are saved by the SaveChanges below.
                            if (FindAndUpdateContact(dbContext, item) == null)
                            {
                                dbContext.Contacts.Add(item);
                            }
                        }
                    }
                    dbContext.SaveChanges();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "BatchSaveAndUpdate", excep);
            }
        }

        /// <summary>
        /// Works like BatchSaveAndUpdate for the updated items, but matches stored rows by
        /// local_uid. Only updatedContacts is read here.
        /// </summary>
        public void BatchSaveAndUpdateBasedOnLocalUID(string connectionString, IQueryable<contact> newContacts, IQueryable<contact> updatedContacts)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    if (updatedContacts != null)
                    {
                        foreach (var item in updatedContacts)
                        {
                            if (FindAndUpdateContactBasedOnLocalUID(dbContext, item) == null)
                            {
                                dbContext.Contacts.Add(item);
                            }
                        }
                    }
                    dbContext.SaveChanges();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "BatchSaveAndUpdateBasedOnLocalUID", excep);
            }
        }

        /// <summary>
        /// The context is not disposed, because the returned query is deferred and still needs it
        /// when the caller enumerates. Errors that happen during enumeration therefore reach the
        /// caller, not this catch.
        /// </summary>
        public IQueryable<contact> GetAll(string connectionString)
        {
            try
            {
                var dbContext = new CaltevelMainDataContext(connectionString);
                return dbContext.Contacts.OrderBy(c => c.color_code);
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "GetAll", excep);
                return null;
            }
        }

        /// <summary>
        /// Returns the first stored contact whose campaign_contact_uid equals the item's, after
        /// copying the item's fields into it. Returns null when there is no match or the lookup
        /// fails. Nothing is saved here; the caller's SaveChanges on the same dbContext writes the
        /// change.
        /// </summary>
        public contact FindAndUpdateContact(CaltevelMainDataContext dbContext, contact item)
        {
            try
            {
                var dbEntry = dbContext.Contacts.Where(t => t.campaign_contact_uid == item.campaign_contact_uid).FirstOrDefault();
                if (dbEntry != null)
                {
                    UpdateContact(item, dbEntry);
                }
                return dbEntry;
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "FindAndUpdateContact", excep);
                return null;
            }
        }


        /// <summary>
        /// Same as FindAndUpdateContact, except the stored row is found by local_uid. The caller
        /// owns dbContext and must call SaveChanges.
        /// </summary>
        public contact FindAndUpdateContactBasedOnLocalUID(CaltevelMainDataContext dbContext, contact item)
        {
            try
            {
                var dbEntry = dbContext.Contacts.Where(t => t.local_uid == item.local_uid).FirstOrDefault();
                if (dbEntry != null)
                {
                    UpdateContact(item, dbEntry);
                }
                return dbEntry;
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "FindAndUpdateContactBasedOnLocalUID", excep);
                return null;
            }
        }

        /// <summary>
        /// Upserts one contact by primary key. Find looks in the context first and then queries the
        /// database. If a row exists, it is overwritten through UpdateContactData; otherwise item
        /// is added as a new row.
        /// </summary>
        public void SaveContact(string connectionString, contact item)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    var dbEntry = dbContext.Contacts.Find(item.id);

                    if (dbEntry != null)
                    {
                        UpdateContactData(item, dbEntry);
                    }
                    else
                    {
                        dbContext.Contacts.Add(item);
                    }

                    // Save failures are caught and logged here, so they never reach the outer
                    // handler.
                    try
                    {
                        dbContext.SaveChanges();
                    }
                    catch (Exception e)
                    {
                        Utility.LogExceptionMessage("ContactManager", "SaveContact", e);
                    }
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "SaveContact", excep);
            }
        }

        /// <summary>
        /// Used by the batch merges. Most fields are overwritten unconditionally, so a null or
        /// empty value in item clears the stored value. created_at is never copied, so the stored
        /// creation time is kept.
        /// </summary>
        private static void UpdateContact(contact item, contact dbEntry)
        {
            try
            {
                dbEntry.is_valid = item.is_valid;
                dbEntry.first_name = item.first_name;
                dbEntry.last_name = item.last_name;
                dbEntry.email = item.email;
                dbEntry.alternate_email = item.alternate_email;
                dbEntry.time_zone = item.time_zone;
                dbEntry.title = item.title;
                dbEntry.department = item.department;
                dbEntry.contact_number = item.contact_number;
                dbEntry.fax_number = item.fax_number;
                dbEntry.website = item.website;
                dbEntry.company_name = item.company_name;
                dbEntry.revenue = item.revenue;
                dbEntry.team_size = item.team_size;
                dbEntry.bed_count = item.bed_count;
                dbEntry.aum = item.aum;
                dbEntry.type = item.type;
                dbEntry.specialties = item.specialties;
                dbEntry.industry = item.industry;
                dbEntry.domain1 = item.domain1;
                dbEntry.domain2 = item.domain2;
                dbEntry.founded_year = item.founded_year;
                dbEntry.company_source = item.company_source;
                dbEntry.contact_source = item.contact_source;
                dbEntry.address = item.address;
                dbEntry.city = item.city;
                dbEntry.state = item.state;
                dbEntry.zip = item.zip;
                dbEntry.country = item.country;
                // A server id of 0 or less in the incoming item leaves the stored
                // server_contact_id in place, so an item without a server id cannot erase one that
                // is already stored.
                if (item.server_contact_id > 0)
                {
                    dbEntry.server_contact_id = item.server_contact_id;
                }
                dbEntry.campaign_id = item.campaign_id;
                dbEntry.created_by = item.created_by;
                dbEntry.updated_at = item.updated_at;
                dbEntry.updated_by = item.updated_by;

                // A null color_code or btach_id keeps the stored value, while sync_status is
                // always taken from item.
                if (item.color_code != null)
                {
                    dbEntry.color_code = item.color_code;
                }
                dbEntry.campaign_contact_uid = item.campaign_contact_uid;
                dbEntry.sync_status = item.sync_status;
                if (item.btach_id != null)
                {
                    dbEntry.btach_id = item.btach_id;
                }

                // The lead-status and follow-up fields are copied only when item has both
                // lead_status_value and initial_contact set.
                if (item.lead_status_value != null && item.initial_contact != null)
                {
                    dbEntry.lead_status_value = item.lead_status_value;
                    dbEntry.initial_contact = item.initial_contact;
                    dbEntry.first_followup = item.first_followup;
                    dbEntry.second_followup = item.second_followup;
                    dbEntry.third_followup = item.third_followup;
                    dbEntry.fourth_followup = item.fourth_followup;
                    dbEntry.fifth_followup = item.fifth_followup;
                    dbEntry.sixth_followup = item.sixth_followup;
                    dbEntry.seventh_followup = item.seventh_followup;
                    dbEntry.eighth_followup = item.eighth_followup;
                    dbEntry.ninth_followup = item.ninth_followup;
                    dbEntry.tenth_followup = item.tenth_followup;
                    dbEntry.eleventh_followup = item.eleventh_followup;
                    dbEntry.first_response = item.first_response;
                    dbEntry.from_email = item.from_email;
                    dbEntry.bounce = item.bounce;
                    dbEntry.campaigner = item.campaigner;
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "UpdateContact", excep);
            }
        }

        /// <summary>
        /// Used by SaveContact. Unlike UpdateContact, it copies server_contact_id, color_code and
        /// created_at unconditionally. It leaves is_valid, created_by, campaign_contact_uid,
        /// sync_status, btach_id and the lead-status fields untouched.
        /// </summary>
        private static void UpdateContactData(contact item, contact dbEntry)
        {
            try
            {
                dbEntry.first_name = item.first_name;
                dbEntry.last_name = item.last_name;
                dbEntry.email = item.email;
                dbEntry.alternate_email = item.alternate_email;
                dbEntry.time_zone = item.time_zone;
                dbEntry.title = item.title;
                dbEntry.department = item.department;
                dbEntry.contact_number = item.contact_number;
                dbEntry.fax_number = item.fax_number;
                dbEntry.website = item.website;
                dbEntry.company_name = item.company_name;
                dbEntry.revenue = item.revenue;
                dbEntry.team_size = item.team_size;
                dbEntry.bed_count = item.bed_count;
                dbEntry.aum = item.aum;
                dbEntry.type = item.type;
                dbEntry.specialties = item.specialties;
                dbEntry.industry = item.industry;
                dbEntry.domain1 = item.domain1;
                dbEntry.domain2 = item.domain2;
                dbEntry.founded_year = item.founded_year;
                dbEntry.company_source = item.company_source;
                dbEntry.contact_source = item.contact_source;
                dbEntry.address = item.address;
                dbEntry.city = item.city;
                dbEntry.state = item.state;
                dbEntry.zip = item.zip;
                dbEntry.country = item.country;
                dbEntry.server_contact_id = item.server_contact_id;
                dbEntry.campaign_id = item.campaign_id;
                dbEntry.created_at = item.created_at;
                dbEntry.updated_at = item.updated_at;
                dbEntry.updated_by = item.updated_by;
                dbEntry.color_code = item.color_code;
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "UpdateContactData", excep);
            }
        }
        /// <summary>
        /// Returns the highest contact id, or 0 when the table is empty or the query fails.
        /// DefaultIfEmpty supplies one null element for an empty table, which the lambda maps to 0
        /// so Max has a value. For example, ids 3, 7 and 12 give 12.
        /// </summary>
        public long GetLastId(string connectionString)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    return dbContext.Contacts.DefaultIfEmpty().Max(p => p == null ? 0 : p.id);
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "GetLastId", excep);
                return 0;
            }
        }
        /// <summary>
        /// Deferred query for contacts whose id is above last_id. With a value taken earlier from
        /// GetLastId, it yields the rows inserted since then.
        /// </summary>
        public IQueryable<contact> GetGreaterThanLastId(string connectionString, long last_id)
        {
            try
            {
                var dbContext = new CaltevelMainDataContext(connectionString);
                return dbContext.Contacts.Where(c => c.id > last_id);
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "GetGreaterThanLastId", excep);
                return null;
            }
        }
        /// <summary>
        /// Delegates to the one-argument GetAll and orders its result by color_code again.
        /// </summary>
        public IQueryable<contact> GetAll(string connectionString, string campUID)
        {
            try
            {
                return GetAll(connectionString).OrderBy(x => x.color_code);
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "GetAll", excep);
                return null;
            }
        }
        /// <summary>
        /// Contacts that are not soft-deleted and are marked valid (is_valid 1), ordered by
        /// color_code. The context stays open for deferred enumeration, as in GetAll.
        /// </summary>
        public IQueryable<contact> GetDataToRender(string connectionString)
        {
            try
            {
                var dbContext = new CaltevelMainDataContext(connectionString);
                return dbContext.Contacts.Where(t => t.soft_delete == 0 && t.is_valid == 1).OrderBy(c => c.color_code);
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "GetDataToRender", excep);
                return null;
            }
        }
        /// <summary>
        /// Same filter as GetDataToRender, but returns contacts with is_valid 0.
        /// </summary>
        public IQueryable<contact> GetInvalidDataToRender(string connectionString)
        {
            try
            {
                var dbContext = new CaltevelMainDataContext(connectionString);
                return dbContext.Contacts.Where(t => t.soft_delete == 0 && t.is_valid == 0).OrderBy(c => c.color_code);
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "GetDataToRender", excep);
                return null;
            }
        }
        /// <summary>
        /// Returns up to pageinatationLimit contacts, lowest id first, that have a
        /// campaign_contact_uid, sync_status 0 and updated_at later than lastSyncTime. For example,
        /// a limit of 50 yields at most 50 rows. Returns null on failure, so callers must tell that
        /// apart from an empty list.
        /// </summary>
        public List<contact> GetLocalDataGreaterThanLastSyncTime(string connectionString, DateTime lastSyncTime, int pageinatationLimit)
        {
            try
            {
                // The time is passed as year-first, zero-padded text, so text order matches time
                // order when it is compared with updated_at in the SQL.
                string date = lastSyncTime.ToString("yyyy-MM-dd HH:mm:ss");
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    string strSqlCommand = "select * from contacts where updated_at > @date  and campaign_contact_uid  is not null and sync_status = 0 order by id limit @limit;";

                    Utility.LogLine();
                    Utility.LogMessage("UPdated Query : " + strSqlCommand);
                    Utility.LogLine();
                    // SqlQuery maps the raw SQL result onto contact entities. ToList runs the
                    // query before the context is disposed.
                    return dbContext.Contacts.SqlQuery(strSqlCommand, new SQLiteParameter("@date", date), new SQLiteParameter("@limit", pageinatationLimit)).ToList();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "GetLocalDataGreaterThanLastSyncTime", excep);
                return null;
            }
        }


        /// <summary>
        /// Counts the rows GetLocalDataGreaterThanLastSyncTime would return without a page limit.
        /// It loads every matching row and counts them in memory. Returns 0 on failure, so 0 can
        /// mean either no rows or an error.
        /// </summary>
        public decimal GetLocalUpdatedDataGreaterThanLastSyncTimeCount(string connectionString, DateTime lastSyncTime)
        {
            try
            {
                string date = lastSyncTime.ToString("yyyy-MM-dd HH:mm:ss");
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    string strSqlCommand = "select * from contacts where updated_at > @date  and campaign_contact_uid  is not null and sync_status = 0 ;";


                    Utility.LogLine();
                    Utility.LogMessage("selectUpdateCountQuery : " + strSqlCommand);
                    Utility.LogLine();
                    return dbContext.Contacts.SqlQuery(strSqlCommand, new SQLiteParameter("@date", date)).ToList().Count;
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("ContactManager", "GetLocalUpdatedDataGreaterThanLastSyncTimeCount", excep);
                return 0;
            }
        }
    }
}
