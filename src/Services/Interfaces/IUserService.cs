/*
 * User service contract for login, access-code and employee-type checks, and logout;
 * IsValidAccessCode returns a plain object, not a typed result.
 */
using Caltevel.Core.Model;

namespace Caltevel.Core.Services.Interfaces
{
    public interface IUserService
    {
        User Login(string email, string password, int type, string token);
        object IsValidAccessCode(string campUID, string accessCode, int employID, string token);
        bool IsValidEmployeeType(int excelEmployeeID, int remoteEmployeID);
        bool LogOut();
    }
}
