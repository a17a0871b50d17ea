/*
 * Lists the three HTTP verbs that ISyncService.SyncContacts accepts.
 */
namespace Caltevel.Core
{
    public enum HttpMethod
    {
        GET, POST, PUT
    }
}
