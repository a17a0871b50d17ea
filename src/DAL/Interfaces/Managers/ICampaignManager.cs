/*
 * Campaign data-access contract, not derived from IBaseManager<T>, that reads campaigns by string
 * id or UID and saves or updates them.
 */
using Caltevel.Core.Domain;
using System.Linq;

namespace Caltevel.Core.DAL.Interfaces.Managers
{
    public interface ICampaignManager
    {
        campaign GetByCampaignId(string connectionString, string campId);
        long getCampIdByCampUID(string connectionString, string campUId);
        void Update(string connectionString, campaign item);
        void SaveAll(string connectionString, IQueryable<campaign> items);
    }
}
