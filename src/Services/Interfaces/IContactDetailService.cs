/*
 * Declares an interface whose implementers need provide no members.
 */
namespace Caltevel.Core.Services.Interfaces
{
    public interface IContactDetailService
    {
    }
}
