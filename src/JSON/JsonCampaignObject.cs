/*
 * The top-level campaign list response: the "data" array binds to Campaigns, next to a success
 * flag.
 */
using System.Collections.Generic;
using Caltevel.Core.Domain;
using Newtonsoft.Json;

namespace Caltevel.Core.JSON
{
    public class JsonCampaignObject
    {
        [JsonProperty("data")]
        public List<JsonCampaign> Campaigns { get; set; }
        public bool success { get; set; }
    }
}
