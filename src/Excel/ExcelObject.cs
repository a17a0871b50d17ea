/*
 * Holds one spreadsheet row of contact and company fields, all as strings, so nothing is parsed or
 * validated on the way in. Utility.ConvertToDomainObjects copies it into a contact, sending Street
 * to address and Phone to contact_number. Its first 28 property names are exactly the entries of
 * Utility.GetColumnNames, which GetDBColumnNames maps to database column names.
 */
using System;
using Caltevel.Core.Domain;

namespace Caltevel.Core.Excel
{
    public class ExcelObject
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string AlternateEmail { get; set; }
        public string TimeZone { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Website { get; set; }
        public string CompanyName { get; set; }
        public string TeamSize { get; set; }
        public string BedCount { get; set; }
        public string Aum { get; set; }
        public string Type { get; set; }
        public string Specialties { get; set; }
        public string FoundedYear { get; set; }
        public string Revenue { get; set; }
        public string Industry { get; set; }
        public string Domain1 { get; set; }
        public string Domain2 { get; set; }
        public string CompanySource { get; set; }
        public string ContactSource { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// ConvertToDomainObjects does not copy this value or lead_status_value; of the last three
        /// properties, only color_code reaches the contact.
        /// </summary>
        public string campaign_contact_uid { get; set; }

        public string color_code { get; set; }
        public string lead_status_value { get; set; }
    }
}
