/*
 * Maps a row of the local lqp table, tied to a single campaign by campaign_id. The id is generated
 * by the database, so a new item has id 0 until it is saved. In the tests, LqpManager.Update
 * inserts such an item and overwrites the stored row when given an existing id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Caltevel.Core.Domain
{
    [Table("lqp")]
    public class lqp
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long id { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public long campaign_id { get; set; }
        /// <summary>
        /// Names campaign_id as the key behind the campaign navigation property; being virtual,
        /// that property can be loaded lazily by Entity Framework.
        /// </summary>
        [ForeignKey("campaign_id")]
        public virtual campaign campaign { get; set; }
        public string department_name { get; set; }
        public string pseudo_name { get; set; }
        public string region_name { get; set; }
        public double revenue_max { get; set; }
        public double revenue_min { get; set; }
        public string solution_market { get; set; }
        public string industry_name { get; set; }
        public string target_list { get; set; }
        public string lqp_titles { get; set; }
        public string domain_name { get; set; }
        public string bed_count { get; set; }
        public string team_size { get; set; }
        public string aum { get; set; }
        public string sub_domain_name { get; set; }
        public string country_name { get; set; }
        public string state_name { get; set; }
    }
}
