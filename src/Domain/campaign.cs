/*
 * Maps the campaign table to an entity holding a campaign's identity, names, status, targets,
 * launch date, audit fields and a set of running counters, plus collections of its related
 * contact, lqp and dnc rows. JsonCampaign carries the same counters as int where this entity
 * stores them as long.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Caltevel.Core.Domain
{
    [Table("campaign")]
    public class campaign
    {
        /// <summary>
        /// Each collection starts as an empty HashSet, so related rows can be added to a newly
        /// built campaign without a null check.
        /// </summary>
        public campaign()
        {
            contacts = new HashSet<contact>();
            lqps = new HashSet<lqp>();
            dncs = new HashSet<dnc>();
        }
        
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }

        /// <summary>
        /// The database supplies this key on insert, so a new campaign's id keeps its default of 0
        /// until it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long id { get; set; }

        [Required]
        public string campaign_uid { get; set; }
        [Required]
        public string account_name { get; set; }

        [Required]
        [StringLength(200)]
        public string campaign_name { get; set; }

        public long bounce_count { get; set; }

        [Required]
        [StringLength(20)]
        public string status { get; set; }
        public long researcher_target { get; set; }
        public long campaigner_target { get; set; }

        public DateTime launch_date { get; set; }

        [Required]
        [StringLength(100)]
        public string created_by { get; set; }

        [Required]
        [StringLength(100)]
        public string updated_by { get; set; }

        public long cold_count { get; set; }

        public long accepted_count { get; set; }

        public long contacts_created_today { get; set; }

        public long companies_created_count { get; set; }

        public long lead_count { get; set; }

        public long negative_count { get; set; }

        public long not_contacted { get; set; }

        public long hot_count { get; set; }

        public long total_contacts_count { get; set; }

        public long weekly_contact_created { get; set; }

        public long weekly_target { get; set; }

        public virtual ICollection<contact> contacts { get; set; }
        public virtual ICollection<lqp> lqps { get; set; }
        public virtual ICollection<dnc> dncs { get; set; }

    }
}
