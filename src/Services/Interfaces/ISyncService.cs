/*
 * Contract that syncs a JsonPostContact under a token and HttpMethod, returning ContactInfo items.
 */
using Caltevel.Core.JSON;
using System.Collections.Generic;

namespace Caltevel.Core.Services.Interfaces
{
    public interface ISyncService
    {
        List<ContactInfo> SyncContacts(JsonPostContact jsonContact, string token, HttpMethod method);
    }
}
