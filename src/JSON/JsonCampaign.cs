/*
 * Holds one entry of the campaign list response. With no JsonProperty attributes, each property
 * binds to the JSON key of the same name, ignoring case. It mirrors the campaign entity, but with
 * int counters, a string launch_date, campaign_status in place of status, a single lqp object and
 * a list of dnc entries.
 */
using System.Collections.Generic;

namespace Caltevel.Core.JSON
{
    public class JsonCampaign
    {
        public int researcher_target { get; set; }

        public JsonLqp lqp { get; set; }

        public int cold_count { get; set; }

        public int accepted_count { get; set; }

        public int companies_created_count { get; set; }

        /// <summary>
        /// This is a string while campaign.launch_date is a DateTime, so moving the value between
        /// them needs parsing.
        /// </summary>
        public string launch_date { get; set; }

        public string created_by { get; set; }

        public string campaign_status { get; set; }

        public int bounce_count { get; set; }

        public string updated_by { get; set; }

        public int negative_count { get; set; }

        public int hot_count { get; set; }

        public List<JsonDnc> dnc { get; set; }

        public int campaigner_target { get; set; }

        public string campaign_uid { get; set; }

        public string campaign_name { get; set; }

        public int weekly_target { get; set; }

        public int lead_count { get; set; }

        public string account_name { get; set; }

        public int not_contacted { get; set; }

        public int total_contacts_count { get; set; }

        public int contacts_created_today { get; set; }

        public int weekly_contact_created { get; set; }

        public string excel_link { get; set; }
    }
}
