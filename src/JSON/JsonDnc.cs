/*
 * One dnc entry of JsonCampaign.dnc. Unlike ContactsData, its timestamps are DateTime, so
 * Newtonsoft must parse them, and a value it cannot read as a date makes deserialization fail.
 */
using System;

namespace Caltevel.Core.JSON
{
    public class JsonDnc
    {

        public string company_name { get; set; }

        public string website { get; set; }

        public string contact_name { get; set; }

        public string email { get; set; }

        public DateTime created_at { get; set; }

        public DateTime updated_at { get; set; }

        public string website_domain { get; set; }

        public string dnc_color { get; set; }
    }
}
