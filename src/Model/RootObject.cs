/*
 * Reads the user info response: user_info binds to User, with its snake_case keys mapped to
 * PascalCase properties, next to top-level success and message. message, contacts_limit and
 * excel_sync_limit bind by name, and both limits arrive as strings.
 */
using Newtonsoft.Json;

namespace Caltevel.Core.Model
{
    public class RootObject
    {
        [JsonProperty("user_info")]
        public User User { get; set; }
        public bool success { get; set; }
        public string message { get; set; }
    }
    public class User
    {
        [JsonProperty("first_name")]
        public string FirstName { get; set; }
        [JsonProperty("last_name")]
        public string LastName { get; set; }
        [JsonProperty("username")]
        public string UserName { get; set; }
        [JsonProperty("success")]
        public bool Success { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("member_id")]
        public int MemberID { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }

        public string message { get; set; }

        public string contacts_limit { get; set; }

        public string excel_sync_limit { get; set; }

        /// <summary>
        /// Joins the two names with one space; a null part counts as empty, so FirstName "A" with
        /// no LastName gives "A ".
        /// </summary>
        public string Name {
            get {
                return FirstName + " " + LastName;
            }
        }
    }
}
