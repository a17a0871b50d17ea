/*
 * Keeps the campaign in the local database. Campaigns from the server carry no local id, so Update
 * matches the stored one by campaign_uid. Errors are logged and not rethrown.
 */
using System;
using System.Linq;
using Caltevel.Core.Domain;
using Caltevel.Core.DAL.Interfaces.Managers;
using Caltevel.Core.Helpers;

namespace Caltevel.Core.DAL.Managers
{
    public class CampaignManager : ICampaignManager
    {
        public campaign GetByCampaignId(string connectionString, string campId)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    return dbContext.Campaigns.Where(c => c.campaign_uid == campId).FirstOrDefault();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("CampaignManager", "GetByCampaignId", excep);
                return null;
            }
        }

        public long getCampIdByCampUID(string connectionString, string campUId)
        {
            try
            {
                return GetByCampaignId(connectionString, campUId).id;
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("CampaignManager", "getCampIdByCampUID", excep);
                return 0;
            }
        }

        /// <summary>
        /// Inserts the campaign, or overwrites the stored one with the same campaign_uid. Only its
        /// own columns are written, not its lqps, dncs or contacts; item takes the stored id.
        /// </summary>
        public void Update(string connectionString, campaign item)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    var dbEntry = dbContext.Campaigns.Where(c => c.campaign_uid == item.campaign_uid).FirstOrDefault();

                    if (dbEntry == null)
                    {
                        dbEntry = dbContext.Campaigns.Add(new campaign());
                    }
                    item.id = dbEntry.id;
                    dbContext.Entry(dbEntry).CurrentValues.SetValues(item);
                    dbContext.SaveChanges();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("CampaignManager", "Update", excep);
            }
        }

        public void SaveAll(string connectionString, IQueryable<campaign> items)
        {
            try
            {
                using (var dbContext = new CaltevelMainDataContext(connectionString))
                {
                    dbContext.Campaigns.AddRange(items);
                    dbContext.SaveChanges();
                }
            }
            catch (Exception excep)
            {
                Utility.LogExceptionMessage("CampaignManager", "SaveAll", excep);
            }
        }
    }
}
