/*
 * Defines a contact record as an entity class whose data annotations set column lengths, the
 * primary key, a unique index and a foreign key to a campaign. It holds the person's name and
 * emails, company and address details, a run of outreach timestamps, responses and status fields.
 * One Newtonsoft attribute controls how a property is named when serialized to JSON.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Caltevel.Core.Domain
{
    public class contact
    {
        /// <summary>
        /// Limited to 200 characters; a new instance starts with a fixed literal address rather
        /// than null, so code checking for a missing email must compare values, not test for null.
        /// </summary>
        [StringLength(200)]
        public string email { get; set; } = "test@contoso.com";
        /// <summary>
        /// Stored as a long and set to 1 for every newly constructed instance unless a caller
        /// overwrites it.
        /// </summary>
        public long is_valid { get; set; } = 1;
        public contact()
        { }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        /// <summary>
        /// Primary key for the entity.
        /// </summary>
        [Key]
        public long id { get; set; }
        public long server_contact_id { get; set; }
        [StringLength(200)]
        public string first_name { get; set; }
        [StringLength(200)]
        public string last_name { get; set; }
        [StringLength(200)]
        public string alternate_email { get; set; }
        public string time_zone { get; set; }
        [StringLength(100)]
        public string title { get; set; }
        [StringLength(200)]
        public string company_name { get; set; }
        [StringLength(200)]
        public string revenue { get; set; }
        public string team_size { get; set; }
        /// <summary>
        /// A length of int.MaxValue sets no practical cap, so validation accepts text of any
        /// realistic size here.
        /// </summary>
        [StringLength(int.MaxValue)]
        public string industry { get; set; }
        [StringLength(200)]
        public string website { get; set; }
        [StringLength(100)]
        public string company_source { get; set; }
        [StringLength(100)]
        public string contact_source { get; set; }
        [StringLength(1000)]
        public string domain1 { get; set; }
        [StringLength(1000)]
        public string domain2 { get; set; }
        [StringLength(int.MaxValue)]
        public string address { get; set; }
        [StringLength(100)]
        public string city { get; set; }
        [StringLength(100)]
        public string state { get; set; }
        [StringLength(100)]
        public string zip { get; set; }
        [StringLength(100)]
        public string country { get; set; }
        [StringLength(30)]
        public string contact_number { get; set; }
        [StringLength(100)]
        public string fax_number { get; set; }
        public Int32 created_by { get; set; }
        public Int32 updated_by { get; set; }
        public long campaign_id { get; set; }
        /// <summary>
        /// The unique index means no two saved rows may share the same local_uid; saving a
        /// duplicate fails at the database.
        /// </summary>
        [Index(IsUnique = true)]
        public string local_uid { get; set; }
        public string aum { get; set; }
        public string bed_count { get; set; }
        public string department { get; set; }
        public string founded_year { get; set; }
        public string color_code { get; set; }
        public string btach_id { get; set; }
        /// <summary>
        /// Capped at 500 characters; the JsonProperty attribute fixes its JSON name as "type" when
        /// Newtonsoft serializes or reads it.
        /// </summary>
        [StringLength(500)]
        [JsonProperty("type")]
        public string type { get; set; }
        [StringLength(1000)]
        public string specialties { get; set; }
        public long soft_delete
        {
            get;
            set;
        }
        public int sync_status { get; set; }

        /// <summary>
        /// Binds the campaign navigation property to the campaign_id value above; being virtual
        /// lets the ORM override it, for example to load the campaign lazily.
        /// </summary>
        [ForeignKey("campaign_id")]
        public virtual campaign campaign { get; set; }

        [StringLength(100)]
        public string from_email { get; set; }
        /// <summary>
        /// Nullable timestamps for the initial contact, each of eleven follow-ups and a bounce;
        /// null means that step has no recorded time.
        /// </summary>
        public DateTime? initial_contact { get; set; }
        public DateTime? first_followup { get; set; }
        public DateTime? second_followup { get; set; }
        public DateTime? third_followup { get; set; }
        public DateTime? fourth_followup { get; set; }
        public DateTime? fifth_followup { get; set; }
        public DateTime? sixth_followup { get; set; }
        public DateTime? seventh_followup { get; set; }
        public DateTime? eighth_followup { get; set; }
        public DateTime? ninth_followup { get; set; }
        public DateTime? tenth_followup { get; set; }
        public DateTime? eleventh_followup { get; set; }
        public DateTime? bounce { get; set; }
        public string campaigner { get; set; }
        [StringLength(int.MaxValue)]
        public string first_response { get; set; }
        [StringLength(int.MaxValue)]
        public string second_response { get; set; }
        /// <summary>
        /// Capped at 20 characters, so longer status values fail validation.
        /// </summary>
        [StringLength(20)]
        public string lead_status_value { get; set; }
        [StringLength(10)]
        public string draft { get; set; }
        public string campaign_contact_uid { get; set; }
    }
}
