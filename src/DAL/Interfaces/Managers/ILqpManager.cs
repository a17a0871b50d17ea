/*
 * Declares how LQP rows are stored and their id found by campaign.
 */
using Caltevel.Core.Domain;

namespace Caltevel.Core.DAL.Interfaces.Managers
{
    public interface ILqpManager
    {
        void Update(string connectionString, lqp item);
        long getIdByCampID(string connectionString, long campId);
    }
}
