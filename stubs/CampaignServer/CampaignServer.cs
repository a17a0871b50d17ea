/*
 * Stand-in for the campaign server's REST API, which cannot be reached from here. It serves the
 * calls that Caltevel.Core makes, on 127.0.0.1 at the port given on its command line, from the
 * users and campaigns in data.json beside it, and keeps what it is sent while it runs.
 * Every call but the two logins and the connectivity check (GET /) needs a token it issued.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace CampaignServer
{
    public class CampaignServer
    {
        // The colour the server gives a contact that it accepts: white background, black text. What it
        // holds counts as synced, so it keeps sync_status 1 and the sender's local id is not kept.
        private const string AcceptedColor = "#FFFFFF|#000000";
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;
        private readonly JObject _tokens = new JObject();

        public CampaignServer(string dataFile)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
        }

        public static void Main(string[] args)
        {
            var server = new CampaignServer(Path.Combine(AppContext.BaseDirectory, "data.json"));
            server.Start(int.Parse(args[0]));
            Console.WriteLine("Campaign server stand-in listening on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    Handle(_listener.GetContext());
                }
            }) { IsBackground = true }.Start();
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status = 200;
            JToken answer;
            try
            {
                string body = new StreamReader(request.InputStream).ReadToEnd();
                string path = request.Url.AbsolutePath.Trim('/');
                var query = request.QueryString;
                var user = (JObject)_tokens[request.Headers["Authorization"] ?? ""];
                JToken sync = path == "sync/contact" ? JObject.Parse(body)["data"] : null;
                if (path == "" && request.HttpMethod == "GET")
                {
                    answer = new JObject(new JProperty("success", true));
                }
                else if (path == "team/login" && request.HttpMethod == "POST")
                {
                    answer = Login(HttpUtility.ParseQueryString(body), ref status);
                }
                else if (path == "excel/login/plugin" && request.HttpMethod == "POST")
                {
                    var form = HttpUtility.ParseQueryString(body);
                    var campaign = FindCampaign(form["campaign_uid"]);
                    answer = new JObject(new JProperty("success", campaign != null && (string)campaign["access_code"] == form["access_code"]),
                        new JProperty("campaign_uid", form["campaign_uid"]), new JProperty("employee_id", form["employee_id"]));
                }
                else if (user == null)
                {
                    status = 401;
                    answer = new JObject(new JProperty("success", false), new JProperty("message", "Invalid token"));
                }
                else if (FindCampaign(sync != null ? (string)sync["campaign_uid"] : query["campaign_uid"]) is JObject campaign)
                {
                    if (path == "contacts" && request.HttpMethod == "GET")
                    {
                        answer = Contacts(campaign, query, user);
                    }
                    else if (path == "campaign/details" && request.HttpMethod == "GET")
                    {
                        answer = Details(campaign, query);
                    }
                    else if (path == "sync/contact" && (request.HttpMethod == "POST" || request.HttpMethod == "PUT"))
                    {
                        answer = Sync(campaign, (JArray)sync["contact_data"], request.HttpMethod == "PUT");
                    }
                    else
                    {
                        status = 404;
                        answer = new JObject(new JProperty("success", false));
                    }
                }
                else
                {
                    status = 404;
                    answer = new JObject(new JProperty("success", false), new JProperty("message", "Unknown campaign"));
                }
            }
            catch (Exception ex)
            {
                status = 400;
                answer = new JObject(new JProperty("success", false), new JProperty("message", ex.Message));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JToken Login(System.Collections.Specialized.NameValueCollection form, ref int status)
        {
            var user = _data["users"].FirstOrDefault(u => string.Equals((string)u["email"], form["email"], StringComparison.OrdinalIgnoreCase)
                && (string)u["password"] == form["password"]);
            if (user == null)
            {
                status = 401;
                return new JObject(new JProperty("success", false), new JProperty("message", "Invalid email or password"));
            }
            string token = Guid.NewGuid().ToString("N");
            _tokens[token] = user;
            var info = (JObject)user.DeepClone();
            info.Remove("password");
            info["token"] = token;
            info["success"] = true;
            return new JObject(new JProperty("success", true), new JProperty("message", "Logged in"), new JProperty("user_info", info));
        }

        private JObject FindCampaign(string campaignUid)
        {
            return (JObject)_data["campaigns"].FirstOrDefault(c => (string)c["campaign_uid"] == campaignUid);
        }

        private JToken Contacts(JObject campaign, System.Collections.Specialized.NameValueCollection query, JObject user)
        {
            int limit = (int)user["contacts_limit"];
            int page = int.Parse(query["page"]);
            var changed = campaign["contacts"].Where(c => string.IsNullOrEmpty(query["time"]) || (DateTime)c["updated_at"] >= DateTime.Parse(query["time"]));
            return new JObject(new JProperty("contacts_data", new JArray(changed.Skip((page - 1) * limit).Take(limit))), new JProperty("success", true));
        }

        private JToken Details(JObject campaign, System.Collections.Specialized.NameValueCollection query)
        {
            var details = (JObject)campaign.DeepClone();
            details.Remove("access_code");
            details.Remove("contacts");
            DateTime since = DateTime.Parse(query["dnc_created_at"]);
            if (!details["dnc"].Any(d => (DateTime)d["created_at"] > since))
            {
                details["dnc"] = new JArray();
            }
            return new JObject(new JProperty("data", new JArray(details)), new JProperty("success", true));
        }

        private JToken Sync(JObject campaign, JArray sent, bool update)
        {
            var contacts = (JArray)campaign["contacts"];
            var infos = new JArray();
            foreach (JObject item in sent)
            {
                string email = (string)item["email"] ?? "";
                JObject stored = update
                    ? (JObject)contacts.FirstOrDefault(c => (string)c["campaign_contact_uid"] == (string)item["campaign_contact_uid"])
                    : null;
                bool accepted = update
                    ? stored != null
                    : Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") && !contacts.Any(c => string.Equals((string)c["email"], email, StringComparison.OrdinalIgnoreCase));
                if (accepted)
                {
                    if (stored == null)
                    {
                        stored = new JObject(new JProperty("campaign_contact_uid", Guid.NewGuid().ToString("N")),
                            new JProperty("created_at", DateTime.UtcNow), new JProperty("color_code", AcceptedColor), new JProperty("sync_status", 1));
                        contacts.Add(stored);
                    }
                    foreach (var property in item.Properties().Where(p => !new[] { "id", "campaign_contact_uid", "created_at", "color_code", "sync_status" }.Contains(p.Name)))
                    {
                        stored[property.Name] = property.Value;
                    }
                    stored["updated_at"] = DateTime.UtcNow;
                }
                infos.Add(new JObject(new JProperty("local_uid", item["local_uid"]),
                    new JProperty("campaign_contact_uid", accepted ? stored["campaign_contact_uid"] : null),
                    new JProperty("color_code", accepted ? stored["color_code"] : null),
                    new JProperty("success", accepted)));
            }
            return new JObject(new JProperty("campaign_uid", campaign["campaign_uid"]), new JProperty("data", infos));
        }
    }
}
