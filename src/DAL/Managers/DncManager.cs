/*
 * Stores do-not-contact (dnc) entries in the local database through CaltevelMainDataContext.
 * Entries are added in bulk, read per campaign by campaign_uid, and read incrementally by id or by
 * the latest created_at. As in the other managers, errors are logged and turned into null, 0 or
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Caltevel.Core.Domain;
using Caltevel.Core.DAL.Interfaces.Managers;
using Caltevel.Core.Helpers;

namespace Caltevel.Core.DAL.Managers
{
    public class DncManager : IDncManager
    {
        /// <summary>
        /// Filters through the campaign navigation property, so only entries whose related campaign
        /// has this campaign_uid are returned, ordered by dnc_color. The context is left open for
        /// the deferred query.
        /// </summary>
        public IQueryable<dnc> GetAll(string connectionString, string campUID)
        {
            try
            {
                var dbContext = new CaltevelMainDataContext(connectionString);
                return dbContext.DNCs.Where(t => t.campaign.campaign_uid == campUID).OrderBy(c => c.dnc_color);
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("DncManager", "GetAll", excep);
            }
            return null;
        }
        /// <summary>
        /// AddRange inserts every item as a new row, and one SaveChanges writes them together; a
        /// failure is logged and none of them are kept.
        /// </summary>
        public void SaveAll(string connectionString, IQueryable<dnc> items)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    dbContext.DNCs.AddRange(items);
                    dbContext.SaveChanges();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("DncManager", "SaveAll", excep);
            }
        }
        /// <summary>
        /// Highest dnc id, or 0 for an empty table or on error. DefaultIfEmpty lets Max run on an
        /// empty set, as in ContactManager.GetLastId.
        /// </summary>
        public long GetLastId(string connectionString)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    return dbContext.DNCs.DefaultIfEmpty().Max(p => p == null ? 0 : p.id);
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("DncManager", "GetLastId", excep);
                return 0;
            }
        }

        /// <summary>
        /// Deferred query for entries whose id is above last_id, used to pick up rows added after a
        /// known id.
        /// </summary>
        public IQueryable<dnc> GetDNCGreaterThanLastId(string connectionString, long last_id)
        {
            try
            {
                var dbContext = new CaltevelMainDataContext(connectionString);
                return dbContext.DNCs.Where(c => c.id > last_id);
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("DncManager", "GetDNCGreaterThanLastId", excep);
                return null;
            }
        }

        public void updateCampId(string connectionString, long campId)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    // The statement has no WHERE clause, so every dnc row gets campId.
                    string strSqlCommand = "update dnc set campaign_id = @campId";
                    // ExecuteSqlCommand runs the update in the database right away, outside change
                    // tracking, so SaveChanges below has no tracked changes to write.
                    dbContext.Database.ExecuteSqlCommand(strSqlCommand, new SQLiteParameter("@campId", campId));
                    dbContext.SaveChanges();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("DncManager", "updateCampId", excep);
            }
        }

        /// <summary>
        /// Latest created_at across all dnc entries. Returns DateTime.MinValue when the table is
        /// empty, through DefaultIfEmpty and the null check, and also when the query fails.
        /// </summary>
        public DateTime GetMaxCreatedAt(string connectionString)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    return dbContext.DNCs.DefaultIfEmpty().Max(p => p == null ? DateTime.MinValue : p.created_at);
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("DncManager", "updateCampId", excep);
                return DateTime.MinValue;
            }
        }
    }
}
