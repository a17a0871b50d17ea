/*
 * Keeps lead qualification profiles (lqp) in the local database. Update inserts a profile or
 * overwrites the stored one with the same id, and getIdByCampID finds a profile's id by campaign.
 * Errors are logged and not rethrown.
 */
using System;
using System.Linq;
using Caltevel.Core.Domain;
using Caltevel.Core.DAL.Interfaces.Managers;
using Caltevel.Core.Helpers;

namespace Caltevel.Core.DAL.Managers
{
    public class LqpManager : ILqpManager
    {
        /// <summary>
        /// Upserts by primary key: Find checks the context and then the database. When a row
        /// exists, every listed field, including the campaign navigation, is replaced by the item's
        /// value; otherwise item is added. One SaveChanges commits either path.
        /// </summary>
        public void Update(string connectionString, lqp item)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    var dbEntry = dbContext.Lqps.Find(item.id);

                    if (dbEntry != null)
                    {
                        dbEntry.campaign = item.campaign;
                        dbEntry.campaign_id = item.campaign_id;
                        dbEntry.created_at = item.created_at;
                        dbEntry.department_name = item.department_name;
                        dbEntry.pseudo_name = item.pseudo_name;
                        dbEntry.region_name = item.region_name;
                        dbEntry.revenue_max = item.revenue_max;
                        dbEntry.revenue_min = item.revenue_min;
                        dbEntry.solution_market = item.solution_market;
                        dbEntry.industry_name = item.industry_name;
                        dbEntry.target_list = item.target_list;
                        dbEntry.updated_at = item.updated_at;
                        dbEntry.lqp_titles = item.lqp_titles;
                        dbEntry.domain_name = item.domain_name;
                        dbEntry.bed_count = item.bed_count;
                        dbEntry.team_size = item.team_size;
                        dbEntry.aum = item.aum;
                        dbEntry.sub_domain_name = item.sub_domain_name;
                        dbEntry.country_name = item.country_name;
                        dbEntry.state_name = item.state_name;
                    }
                    else
                    {
                        dbContext.Lqps.Add(item);
                    }
                    dbContext.SaveChanges();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("LqpManager", "Update", excep);
            }
        }

        public long getIdByCampID(string connectionString, long campId)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    // When no profile has this campaign_id, FirstOrDefault returns null and reading id
                    // throws. The exception is logged and 0 is returned, so 0 means no profile or a
                    // failed query.
                    return dbContext.Lqps.Where(b => b.campaign_id == campId).FirstOrDefault().id;
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("LqpManager", "getCampIdByCampUID", excep);
                return 0;
            }
        }
    }
}
