/*
 * Pairs a contact's ContactInfo result with its ContactsData status record.
 */
using Caltevel.Core.JSON;

namespace Caltevel.Core.Model
{
    public class ExcelData
    {
        public ContactInfo ContactInfo { get; set; }
        public ContactsData ContactsStatus { get; set; }
    }
}
