/*
 * Sends a batch of contacts to sync/contact/ with the caller's HTTP method and token, and returns
 * the contacts list from the server's reply.
 */
using System;
using System.Collections.Generic;
using Caltevel.Core.Services.Interfaces;
using Caltevel.Core.JSON;
using Caltevel.Core.BusinessLogic;
using System.Dynamic;
using Newtonsoft.Json;
using Caltevel.Core.Helpers;

namespace Caltevel.Core.Services
{
    public class SyncService : ISyncService
    {
        /// <summary>
        /// This function is used to sync/contact
        /// Common setting class will store commonn values
        /// jonContact will encapsualted the sync values for the call
        /// </summary>
        public List<ContactInfo> SyncContacts(JsonPostContact jsonContact, string token, HttpMethod method)
        {
            try
            {
                Utility.LogMessage("Method in SyncContacts function : " + method);
                // ApiCall builds the JSON body from jsonContact only for POST or PUT. With GET the
                // contact data is not sent.
                string contactResponse = ApiClient.ApiCall("sync/contact/", method, token, jsonContact);                
                // Returns null when the body is empty (including a 401 or a failed call), when it
                // deserializes to null, or on an exception. A parsed reply with no Contacts also
                // yields null.
                if (!string.IsNullOrEmpty(contactResponse))
                {                    
                    JsonContactResponse syncResponse = JsonConvert.DeserializeObject<JsonContactResponse>(contactResponse);
                    if (syncResponse != null)
                    {
                        return syncResponse.Contacts;
                    }
                }
                else
                {
                    Utility.LogLine();
                    Utility.LogMessage("Response null for sync/contact/");
                    Utility.LogLine();
                }
                return null;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("SyncService", "SyncContacts", ex);
                return null;
            }
        }
    }
}
