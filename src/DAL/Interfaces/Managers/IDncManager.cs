/*
 * DNC data-access contract with the same last-id pairing as contacts (GetLastId feeding
 * GetDNCGreaterThanLastId), plus a maximum creation time and a campaign-id update.
 */
using Caltevel.Core.Domain;
using System;
using System.Linq;

namespace Caltevel.Core.DAL.Interfaces.Managers
{
    public interface IDncManager
    {
        long GetLastId(string connectionString);
        IQueryable<dnc> GetDNCGreaterThanLastId(string connectionString, long last_id);
        void updateCampId(string connectionString, long campId);
        DateTime GetMaxCreatedAt(string connectionString);
        void SaveAll(string connectionString, IQueryable<dnc> items);
        IQueryable<dnc> GetAll(string connectionString, string campUID);
    }
}
