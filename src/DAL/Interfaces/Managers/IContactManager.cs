/*
 * Contact data-access contract covering batch insert and update, incremental reads by last id,
 * reads of local changes since a sync time, and rendering queries; every method takes its
 * connection string first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltevel.Core.Domain;

namespace Caltevel.Core.DAL.Interfaces.Managers
{
    public interface IContactManager
    {
        void BatchSaveAndUpdate(string connectionString, IQueryable<contact> newContacts, IQueryable<contact> updatedContacts);
        long GetLastId(string connectionString);
        /// <summary>
        /// The long from GetLastId matches this last_id parameter, so a caller can pair the two
        /// calls.
        /// </summary>
        IQueryable<contact> GetGreaterThanLastId(string connectionString, long last_id);
        void SaveContact(string connectionString, contact item);
        /// <summary>
        /// This is the only reader here that returns a materialized List instead of an IQueryable.
        /// </summary>
        List<contact> GetLocalDataGreaterThanLastSyncTime(string connectionString, DateTime lastSyncTime, int pageinatationLimit);
        IQueryable<contact> GetDataToRender(string connectionString);
        IQueryable<contact> GetInvalidDataToRender(string connectionString);
        /// <summary>
        /// The count comes back as Decimal, not as an integer type.
        /// </summary>
        Decimal GetLocalUpdatedDataGreaterThanLastSyncTimeCount(string connectionString, DateTime lastSyncTime);
        IQueryable<contact> GetAll(string connectionString, string campUID);
        IQueryable<contact> GetAll(string connectionString);
    }
}
