/*
 * Defines the dnc entity, mapped to the table named "dnc", holding company, website, contact name,
 * email and domain entries, each tied to a campaign through campaign_id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Caltevel.Core.Domain
{
    [Table("dnc")]
    public class dnc
    {
        /// <summary>
        /// The database assigns this key as an identity value when a row is inserted.
        /// </summary>
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.Identity)]
        public long id { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        [StringLength(600)]
        public string company_name { get; set; }
        [StringLength(255)]
        public string website { get; set; }
        [StringLength(255)]
        public string contact_name { get; set; }
        [StringLength(255)]
        public string email { get; set; }
        public long campaign_id { get; set; }
        /// <summary>
        /// Ties the campaign navigation property to campaign_id.
        /// </summary>
        [ForeignKey("campaign_id")]
        public virtual campaign campaign { get; set; }
        [StringLength(255)]
        public string website_domain { get; set; }
        public string dnc_color { get; set; }
    }
}
