/*
 * Holds the single lqp object of a campaign entry: revenue range, industry, region, department,
 * country and state filters, plus titles and target list as plain strings. Values bind by property
 * name.
 */
using Caltevel.Core.Domain;
using Newtonsoft.Json;

namespace Caltevel.Core.JSON
{
    public class JsonLqp
    {
        public string solution_market { get; set; }

        public string pseudo_name { get; set; }

        /// <summary>
        /// Unlike the snake_case keys around it, this binds to a JSON key spelled campaignID,
        /// ignoring case.
        /// </summary>
        public int campaignID { get; set; }

        /// <summary>
        /// revenue_min and revenue_max are doubles, so JSON values with fractions deserialize
        /// without error.
        /// </summary>
        public double revenue_max { get; set; }

        public string industry_name { get; set; }

        public double revenue_min { get; set; }

        public string region_name { get; set; }

        public string target_list { get; set; }

        public int lqp_id { get; set; }

        public string lqp_titles { get; set; }

        public string domain_name { get; set; }

        public string team_size { get; set; }

        public string bed_count { get; set; }

        public string aum { get; set; }

        public string sub_domain_name { get; set; }

        public string department_name { get; set; }

        public string country_name { get; set; }

        public string state_name { get; set; }
    }
}
