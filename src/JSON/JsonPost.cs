/*
 * Builds the body for posting contacts: ToJsonPostContact wraps a list of contact entities as
 * data.contact_data, together with the campaign uid and the member id as a string.
 */
using System;
using System.Collections.Generic;
using Caltevel.Core.Domain;
using Caltevel.Core.JSON;
using Newtonsoft.Json;

namespace Caltevel.Core.JSON
{
    public class JsonContact
    {
        [JsonProperty("contact_data")]
        public List<contact> Contacts { get; set; }
        public string campaign_uid { get; set; }
        public string member_id { get; set; }
    }

    public class JsonPostContact
    {
        [JsonProperty("data")]
        public JsonContact ContactJsonObject { get; set; }
    }
}

namespace Caltevel.Core.Helpers
{
    public static class JsonPostContactExtension
    {
        /// <summary>
        /// Sets campaign to null on every contact in the caller's own list, then attaches that same
        /// list, so the caller's objects are changed and the campaign object is left out of the
        /// payload. A null list throws at Count; this is logged, and the result still has
        /// campaign_uid and member_id but Contacts is null.
        /// </summary>
        public static JsonPostContact ToJsonPostContact(this List<contact> contacts, int id, string campUID)
        {
            JsonPostContact jsonObj = new JsonPostContact();
            try
            {
                jsonObj.ContactJsonObject = new JSON.JsonContact();
                jsonObj.ContactJsonObject.campaign_uid = campUID;
                jsonObj.ContactJsonObject.member_id = id.ToString();

                for (int i = 0; i < contacts.Count; i++)
                {
                    contacts[i].campaign = null;
                }
                jsonObj.ContactJsonObject.Contacts = contacts;
            }
            catch (Exception ex)
            {
                Helpers.Utility.LogExceptionMessage("JsonPostContactExtension", "JsonPostContact", ex);
            }

            return jsonObj;
        }
    }
}
