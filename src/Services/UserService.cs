/*
 * Wraps the login-related API calls for a user. Each call builds an ExpandoObject, which ApiClient
 * sends as one request parameter per property, and interprets the returned body. The class also
 * holds two local helpers that make no request.
 */
using System;
using Caltevel.Core.Model;
using Caltevel.Core.Services.Interfaces;
using Newtonsoft.Json;
using System.Dynamic;
using Caltevel.Core.Helpers;
using Newtonsoft.Json.Linq;
using Caltevel.Core.BusinessLogic;

namespace Caltevel.Core.Services
{
    /// <summary>
    /// This class implements the IUserService interfaces. and provides business methods related to User entitiy.
    /// </summary>
    public class UserService : IUserService
    {
        /// <summary>
        /// Validates the access code for the campaign.
        /// </summary>
        /// <param name="campUID">Campaign uid</param>
        /// <param name="accessCode">Access code</param>
        /// <returns>Parsed server response on success, otherwise the raw response</returns>
        public object IsValidAccessCode(string campUID, string accessCode, int employID, string token)
        {
            string userObject = null;
            try
            {


                // Passed as the parameter argument, so each property becomes a separate request
                // parameter rather than a JSON body.
                dynamic request = new ExpandoObject();
                request.campaign_uid = campUID;
                request.access_code = accessCode;
                request.employee_id = employID;
                userObject = ApiClient.ApiCall("excel/login/plugin/", HttpMethod.POST, token, null, request);
                if (!string.IsNullOrEmpty(userObject))
                {
                    // Success returns a JToken, not a string. Invalid JSON makes JToken.Parse
                    // throw, and the catch returns the raw response text instead.
                    return JToken.Parse(userObject);
                }
                return userObject;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("UserService", "IsValidAccessCode", ex);
                return userObject;
            }
        }

        public User Login(string email, string password, int type, string token)
        {
            try
            {
                dynamic request = new ExpandoObject();
                request.email = email;
                request.password = password;
                request.type = type;
                string userObject = ApiClient.ApiCall("team/login/", HttpMethod.POST, token, null, request);
                if (!string.IsNullOrEmpty(userObject))
                {
                    // A body that parses to null makes result.User throw, and the catch turns that
                    // into null.
                    RootObject result = JsonConvert.DeserializeObject<RootObject>(userObject);
                    return result.User;
                }
                return null;
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("UserService", "Login", ex);
                return null;
            }
        }

        /// <summary>
        /// Performs no work and always reports success.
        /// </summary>
        public bool LogOut()
        {
            return true;
        }

        /// <summary>
        /// True only when both employee ids are equal.
        /// </summary>
        public bool IsValidEmployeeType(int excelEmployeeID, int remoteEmployeID)
        {
            if (excelEmployeeID == remoteEmployeID)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
