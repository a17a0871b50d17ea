/*
 * Generic data-access contract for an entity type T; every method takes the connection string
 * first, so callers pick the database on each call.
 */
using System.Linq;

namespace Caltevel.Core.DAL.Interfaces.Managers
{
    public interface IBaseManager<T>
    {
        IQueryable<T> GetAll(string connectionString, string campUID);
        IQueryable<T> GetAll(string connectionString);
        void Save(string connectionString, T item);
        void SaveAll(string connectionString, IQueryable<T> items);
        T GetById(string connectionString, int id);
        void Update(string connectionString, T item);

    }
}
