/*
 * Describes the contact detail response. JsonContactDetailResponse holds the contacts_data array,
 * and each ContactsData entry carries one campaign contact's ids, draft value, the initial contact
 * and eleven follow-up values, bounce, lead status, two responses and timestamps. ExcelData pairs
 * one of these entries with a ContactInfo.
 */
using System.Collections.Generic;
using Caltevel.Core.Domain;
using Newtonsoft.Json;

namespace Caltevel.Core.JSON
{
    public class ContactsData 
    {
        public int id { get; set; }

        public string campaign_contact_uid { get; set; }

        public int contact { get; set; }

        public int draft { get; set; }

        public string initial_contact { get; set; }

        public string first_followup { get; set; }

        public string second_followup { get; set; }

        public string third_followup { get; set; }

        public string fourth_followup { get; set; }

        public string fifth_followup { get; set; }

        public string sixth_followup { get; set; }

        public string seventh_followup { get; set; }

        public string eighth_followup { get; set; }

        public string ninth_followup { get; set; }

        public string tenth_followup { get; set; }

        public string eleventh_followup { get; set; }

        public string bounce { get; set; }

        public string lead_status_value { get; set; }

        public string first_response { get; set; }

        public string second_response { get; set; }

        /// <summary>
        /// These timestamps stay strings, unlike JsonDnc's DateTime fields, so any JSON string
        /// value is accepted without date parsing.
        /// </summary>
        public string created_at { get; set; }

        public string updated_at { get; set; }
    }

    public class JsonContactDetailResponse
    {
        public List<ContactsData> contacts_data { get; set; }
    }
}
