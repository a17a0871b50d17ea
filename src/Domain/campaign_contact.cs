/*
 * Maps the campaign_contacts table to an entity class that declares no properties.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Caltevel.Core.Domain
{
    [Table("campaign_contacts")]
    public class campaign_contact
    {
    }
}
