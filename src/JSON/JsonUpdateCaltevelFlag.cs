/*
 * Shapes per-contact results from the API. JsonContactResponse binds "data" to the ContactInfo
 * entries of one campaign, and JsonCampContactObject reads only a success flag.
 */
using System;
using System.Collections.Generic;
using Caltevel.Core.Domain;
using Newtonsoft.Json;

namespace Caltevel.Core.JSON
{
    internal class JsonContactResponse
    {
        public string campaign_uid { get; set; }
        [JsonProperty("data")]
        public List<ContactInfo> Contacts { get; set; }
    }
    public class JsonCampContactObject
    {
        public bool success { get; set; }
    }

    public class ContactInfo
    {
        public string local_uid { get; set; }
        /// <summary>
        /// The nullable type lets a JSON null timestamp deserialize instead of throwing.
        /// </summary>
        public DateTime? Created_At { get; set; }
        public DateTime? Updated_At { get; set; }
        public string color_code { get; set; }
        public bool success { get; set; }
        public string campaign_contact_uid { get; set; }
    }

}
