/*
 * Sends one HTTP request to the API and returns the response body as a string, or null whenever
 * the call is not treated as a success. The path's query string is read for member_id and
 * campaign_uid, so that when no token is passed one can be looked up through PluginManager. The
 * request only goes out after an internet check passes. GET sends just an Authorization header,
 * while POST and PUT take their body from the first non-null of jsonContact, contactDetails or
 * parameter. Any exception is reported to Bugsnag and logged, and the caller gets null.
 */
using Caltevel.Core.BusinessLogic;
using Caltevel.Core.Domain;
using Caltevel.Core.Helpers;
using Caltevel.Core.JSON;
using Caltevel.Core.Model;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Extensions.MonoHttp;
using System;
using System.Data.SQLite;
using System.Dynamic;
using System.Net;

namespace Caltevel.Core
{
    public class ApiClient
    {
        /// <summary>
        /// It calls funnlapi .
        /// </summary>
        /// <param name="restRequest">rest api path for funnlapi</param>
        /// <param name="method">method type like GET or POST</param>
        /// <param name="parameter">dynamic paramer object.</param>
        public static string ApiCall(string restRequest, HttpMethod method, string accessToken = null, JsonPostContact jsonContact = null, ExpandoObject parameter = null, ExpandoObject contactDetails = null)
        {
            string endPoint;
            try
            {

                Utility.LogMessage(method.ToString());
                // The full endpoint is only used for reading query values and for logging; the
                // request itself uses the relative path against a client built on ApiBase. If the
                // joined string is not an absolute URI, the Uri constructor throws and the catch
                // returns null.
                endPoint = Utility.ApiBase + restRequest;
                Utility.LogMessage(string.Format("ApiCall Endpoints: {0}", endPoint));
                RestClient client = new RestClient(Utility.ApiBase);
                //Get Local DB token for that campaign.
                Uri url = new Uri(endPoint);
                // Convert.ToInt32 turns a missing member_id (null) into 0, which skips the token
                // lookup below. A non-numeric value throws FormatException, which ends in the
                // catch and a null result.
                int memberid = Convert.ToInt32(HttpUtility.ParseQueryString(url.Query).Get("member_id"));
                string campaignuid = HttpUtility.ParseQueryString(url.Query).Get("campaign_uid");
                // A stored token is fetched only when the caller passed null (an empty string
                // counts as given) and both query values are present.
                if (accessToken == null && memberid != 0 && campaignuid != null)
                {
                    PluginManager pluginManager = new PluginManager(memberid, campaignuid);
                    accessToken = pluginManager.GetUserToken();
                }

                Utility.LogLine();
                // Only whether a token exists is logged, never its value.
                Utility.LogMessage("Local DB Access Token: " + (string.IsNullOrEmpty(accessToken) ? "not found" : "found"));
                Utility.LogLine();

                //Check internet connectivity
                if (Utility.CheckForInternetConnection())
                {
                    Utility.LogLine();
                    Utility.LogMessage("Internet working while calling API :" + endPoint);
                    Utility.LogLine();
                    // Any method other than GET, POST or PUT sends nothing and reaches the null
                    // return at the end.
                    if (method == HttpMethod.GET)
                    {
                        RestRequest getRequest = new RestRequest(restRequest, RestSharp.Method.GET);
                        getRequest.AddHeader("Authorization", accessToken);
                        IRestResponse getResponse = client.Execute(getRequest);
                        Utility.LogMessage("ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ  Api Response  ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ\r\n");
                        Utility.LogMessage(string.Format("\r\n\nResponse Status Code :  {0} \r\n\n", getResponse.StatusCode));
                        // For GET only 200 OK counts as success. Any other status notifies Bugsnag
                        // with the body and then falls through to null.
                        if (getResponse != null && getResponse.StatusCode == HttpStatusCode.OK)
                        {
                            Utility.LogMessage(string.Format("\r\n\n {0} \r\n\n", getResponse.Content));
                            return getResponse.Content;
                        }
                        else if (getResponse != null)
                        {
                            BugsnagManager.Instance.Notify(new Exception("Invalide response"), getResponse.Content);
                        }
                    }
                    else if (method == HttpMethod.POST || method == HttpMethod.PUT)
                    {
                        // POST or PUT with no body source returns null without sending a request.
                        if (parameter == null && jsonContact == null && contactDetails == null)
                        {
                            return null;
                        }
                        RestRequest request = null;
                        if (method == HttpMethod.POST)
                        {
                            request = new RestRequest(restRequest, RestSharp.Method.POST);
                        }
                        if (method == HttpMethod.PUT)
                        {
                            request = new RestRequest(restRequest, RestSharp.Method.PUT);
                        }
                        // Only one body source is used, in this order: jsonContact, then
                        // contactDetails, then parameter. The Authorization header is added only
                        // in the two JSON branches, not in the parameter branch.
                        if (jsonContact != null)
                        {
                            request.AddHeader("Authorization", accessToken);
                            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
                            // Every DateTime in the contact payload is written in this fixed
                            // pattern, with no time zone suffix.
                            jsonSerializerSettings.DateFormatString = "yyyy-MM-dd HH:mm:ss";
                            string jsonString = JsonConvert.SerializeObject(jsonContact, jsonSerializerSettings);
                            Utility.LogMessage("VVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVV    Requested post data to server  \r\n\n: " + jsonString + "\r\n\n");
                            request.AddHeader("Content-Type", "application/json");
                            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
                        }
                        else if (contactDetails != null)
                        {
                            request.AddHeader("Authorization", accessToken);
                            string jsonString = JsonConvert.SerializeObject(contactDetails);
                            Utility.LogMessage("VVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVV    Requested post data to server  \r\n\n: " + jsonString + "\r\n\n");
                            request.AddHeader("Content-Type", "application/json");
                            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
                        }
                        else if (parameter != null)
                        {
                            // Each ExpandoObject entry becomes its own RestSharp parameter, keyed
                            // by the property name.
                            foreach (var item in parameter)
                            {
                                Utility.LogMessage("Property Key : " + item.Key);
                                request.AddParameter(item.Key, item.Value);
                            }
                        }
                        IRestResponse postResponse = client.Execute(request);
                        Utility.LogMessage("ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ  Api Response  ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ\r\n");
                        Utility.LogMessage(string.Format("\r\n\nResponse Status Code :  {0} \r\n\n", postResponse.StatusCode));
                        Utility.LogMessage(string.Format("\r\n\n {0} \r\n\n", postResponse.Content));

                        // 401 returns null with no Bugsnag notice, so callers see it the same as
                        // any other failure.
                        if (postResponse.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return null;
                        }
                        else if (postResponse != null && (postResponse.StatusCode == HttpStatusCode.OK || postResponse.StatusCode == HttpStatusCode.Created))
                        {
                            return postResponse.Content;
                        }
                        else if (postResponse != null && postResponse.StatusCode != 0)
                        {
                            Utility.LogMessage("Response code  :" + postResponse.StatusCode);
                            Utility.LogMessage(postResponse.StatusDescription + string.Format("\r\nAPI Call: {0}{1}", Utility.ApiBase, restRequest));
                            return null;
                        }
                    }
                }
                else
                {
                    Utility.LogLine();
                    Utility.LogMessage("Internet is not working while calling API :" + endPoint);
                    Utility.LogLine();
                }
                return null;
            }
            catch (Exception ex)
            {
                // Exceptions are reported and logged, then turned into null, so callers cannot
                // tell them apart from a rejected response.
                BugsnagManager.Instance.Notify(ex);
                Utility.LogExceptionMessage("ApiClient", "ApiCall", ex);
            }
            return null;
        }
    }
}
