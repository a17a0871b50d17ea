/*
 * The top-level contacts response: its "contacts_data" array deserializes straight into contact
 * entities, next to a success flag.
 */
using System.Collections.Generic;
using Caltevel.Core.Domain;
using Newtonsoft.Json;

namespace Caltevel.Core.JSON
{
    public class JsonContactObject
    {
        [JsonProperty("contacts_data")]
        public List<contact> Contacts { get; set; }
        public bool success { get; set; }
    }
}
