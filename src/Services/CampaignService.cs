/*
 * Fetches contacts and campaigns for the plugin's current campaign and turns the JSON into local
 * entity objects. Both methods read the campaign uid, member id and token from the PluginManager
 * passed in, issue GET calls through ApiClient.ApiCall, and deserialize the reply with
 * Newtonsoft.Json. FetchCampainContacts walks pages until it gets a short or empty one.
 * FetchCampains builds campaign entities with their lqp and dnc children and stores the current
 * campaign's raw DNC list back on the PluginManager. Both log and return null on any exception.
 */
using Caltevel.Core.BusinessLogic;
using Caltevel.Core.Domain;
using Caltevel.Core.Helpers;
using Caltevel.Core.JSON;
using Caltevel.Core.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Caltevel.Core.Services
{
    public class CampaignService : ICampaignService
    {

        public List<contact> FetchCampainContacts(DateTime? lastSyncDateTime, bool is_first_time_login, string token, PluginManager pluginManager)
        {
            try
            {
                string lastSyncTime = "";

                // On first login, or when there is no last sync value, the request carries an
                // empty time value.
                if (!is_first_time_login)
                {
                    if (lastSyncDateTime.HasValue)
                    {
                        // Truncates to the hour with no time zone conversion. "H" gives no leading
                        // zero, so 9:47:12 becomes hour 9 followed by ":00:00".
                        lastSyncTime = lastSyncDateTime.Value.ToString("yyyy-MM-dd H") + ":00:00";
                    }
                }
                // Pages are 1-based, and the counter advances after every request, including one
                // that failed.
                int page = 1;
                JsonContactObject contactObject = null;
                //Fecting limit of contacts from server configuration.

                int contacts_get_limit = Convert.ToInt32(pluginManager.UserInfo.contacts_limit);

                // The page size comes from UserInfo.contacts_limit. A null UserInfo or a
                // non-numeric limit throws and makes the method return null.
                Utility.LogMessage("contacts_get_limit" + contacts_get_limit);

                List<contact> contacts = new List<contact>();
                // The loop continues while the last page held at least contacts_get_limit
                // contacts. With a limit of 500, pages of 500, 500 and 120 take three requests and
                // collect 1120 contacts. With a limit of 0 or less, only an empty or failed page
                // stops it.
                do
                {
                    // Reset before each call so that a failed or empty response ends the loop
                    // instead of reusing the previous page's count.
                    contactObject = null;
                    string contactResponse = ApiClient.ApiCall(
                    string.Format(
                    "contacts/?campaign_uid={0}&excel=true&member_id={1}&page={2}&time={3}", pluginManager.CampUID, pluginManager.MemebrId, page, lastSyncTime), HttpMethod.GET, pluginManager.UserInfo.Token);
                    if (!string.IsNullOrEmpty(contactResponse))
                    {

                        // A body that does not match JsonContactObject throws, and the contacts
                        // gathered so far are lost because the catch returns null.
                        contactObject = JsonConvert.DeserializeObject<JsonContactObject>(contactResponse);
                        if (contactObject != null && contactObject.Contacts != null && contactObject.Contacts.Count > 0)
                        {
                            contacts.AddRange(contactObject.Contacts);
                        }
                    }
                    else
                    {
                        Utility.LogLine();
                        Utility.LogMessage("Response null for contacts/");
                        Utility.LogLine();
                    }
                    page++;
                }
                while (contactObject?.Contacts != null && contactObject.Contacts.Count > 0 && contactObject.Contacts.Count >= contacts_get_limit);


                // Returns the accumulated list, which may be empty; null comes only from an
                // exception.
                return contacts;
            }

            catch (Exception ex)
            {
                Utility.LogExceptionMessage("CampaignService", "FetchCampainContacts", ex);
                return null;
            }
        }


        /// <summary>
        /// This method is used to call campaign/details/ api. 
        /// </summary>
        /// <returns>list of campaign objects.</returns>
        public List<campaign> FetchCampains(PluginManager pluginManager)
        {
            try
            {
                List<campaign> campaigns = null;
                // The newest DNC creation time is converted to UTC and cut to the hour, then sent
                // as dnc_created_at. This runs even when UserInfo is null.
                DateTime dncCreatedAtMax = pluginManager.MaxDNCreatedAt();
                string utctime = dncCreatedAtMax.ToUniversalTime().ToString("yyyy-MM-dd H") + ":00:00";
                string campaignsResponse = string.Empty;
                // Without UserInfo no request is made, the response stays empty, and the method
                // returns null after logging.
                if (pluginManager.UserInfo != null)
                {
                    campaignsResponse = ApiClient.ApiCall(string.Format("campaign/details/?campaign_uid={0}&excel=true&member_id={1}&dnc_created_at={2}", pluginManager.CampUID, pluginManager.MemebrId, utctime),
                        HttpMethod.GET, pluginManager.UserInfo.Token);
                  }
                if (!string.IsNullOrEmpty(campaignsResponse))
                {
                    // The list exists only when a body came back. An empty list means the reply
                    // held no campaigns, and null means no body or an exception. A null Campaigns
                    // collection throws and also yields null.
                    campaigns = new List<campaign>();
                    JsonCampaignObject jsonCampaignObject = JsonConvert.DeserializeObject<JsonCampaignObject>(campaignsResponse);
                    if (jsonCampaignObject != null && jsonCampaignObject.Campaigns.Count > 0)
                    {
                        // 1-based position of the campaign in the reply, used only for the
                        // fallback uid.
                        int count = 0;
                        foreach (JsonCampaign jsonCampaign in jsonCampaignObject.Campaigns)
                        {
                            count = count + 1;

                            lqp lqpObj = null;
                            if (jsonCampaign.lqp != null)
                            {
                                // Server values are copied field by field, but both timestamps are
                                // set to the current UTC time instead of coming from the server.
                                lqpObj = new lqp()
                                {
                                    created_at = DateTime.UtcNow,
                                    updated_at = DateTime.UtcNow,
                                    department_name = jsonCampaign.lqp.department_name,
                                    pseudo_name = jsonCampaign.lqp.pseudo_name,
                                    region_name = jsonCampaign.lqp.region_name,
                                    revenue_max = jsonCampaign.lqp.revenue_max,
                                    revenue_min = jsonCampaign.lqp.revenue_min,
                                    solution_market = jsonCampaign.lqp.solution_market,
                                    industry_name = jsonCampaign.lqp.industry_name,
                                    target_list = jsonCampaign.lqp.target_list,
                                    lqp_titles = jsonCampaign.lqp.lqp_titles,
                                    domain_name = jsonCampaign.lqp.domain_name,

                                    bed_count = jsonCampaign.lqp.bed_count,
                                    team_size = jsonCampaign.lqp.team_size,
                                    aum = jsonCampaign.lqp.aum,
                                    sub_domain_name = jsonCampaign.lqp.sub_domain_name,
                                    country_name = jsonCampaign.lqp.country_name,
                                    state_name = jsonCampaign.lqp.state_name
                                };
                            }

                            // A missing campaign_uid is replaced by a fixed prefix plus the
                            // position, so the third campaign gets the prefix followed by 3. An
                            // empty launch_date becomes DateTime.MinValue. An unparsable one
                            // throws in DateTime.Parse, which uses the current culture, and the
                            // whole method returns null.
                            campaign campaign = new campaign()
                            {
                                created_at = DateTime.UtcNow,
                                updated_at = DateTime.UtcNow,
                                account_name = jsonCampaign.account_name,
                                bounce_count = jsonCampaign.bounce_count,
                                campaigner_target = jsonCampaign.campaigner_target,
                                campaign_name = jsonCampaign.campaign_name,
                                campaign_uid = !string.IsNullOrEmpty(jsonCampaign.campaign_uid) ? jsonCampaign.campaign_uid : string.Format("CAMP87954{0}", count),
                                cold_count = jsonCampaign.cold_count,
                                created_by = jsonCampaign.created_by,
                                contacts_created_today = jsonCampaign.contacts_created_today,
                                launch_date = string.IsNullOrEmpty(jsonCampaign.launch_date) ? DateTime.MinValue : DateTime.Parse(jsonCampaign.launch_date),
                                lead_count = jsonCampaign.lead_count,
                                negative_count = jsonCampaign.negative_count,
                                not_contacted = jsonCampaign.not_contacted,
                                hot_count = jsonCampaign.hot_count,
                                total_contacts_count = jsonCampaign.total_contacts_count,
                                researcher_target = jsonCampaign.researcher_target,
                                updated_by = jsonCampaign.updated_by,
                                weekly_contact_created = jsonCampaign.weekly_contact_created,
                                status = jsonCampaign.campaign_status,
                                weekly_target = jsonCampaign.weekly_target,
                                accepted_count = jsonCampaign.accepted_count,
                                companies_created_count = jsonCampaign.companies_created_count 
                            };
                            // A campaign holds at most one lqp, taken from its single lqp object.
                            if (lqpObj != null)
                            {
                                campaign.lqps.Add(lqpObj);
                            }
                            // Each server DNC becomes a dnc entity with its timestamps converted
                            // to UTC.
                            if (jsonCampaign.dnc != null && jsonCampaign.dnc.Count > 0)
                            {
                                foreach (JsonDnc campaignDnc in jsonCampaign.dnc)
                                {
                                    campaign.dncs.Add(new dnc()
                                    {
                                        created_at = campaignDnc.created_at.ToUniversalTime(),
                                        updated_at = campaignDnc.updated_at.ToUniversalTime(),
                                        company_name = campaignDnc.company_name,
                                        contact_name = campaignDnc.contact_name,
                                        email = campaignDnc.email,
                                        website = campaignDnc.website,
                                        website_domain = campaignDnc.website_domain,
                                        dnc_color = campaignDnc.dnc_color,
                                    });

                                }

                                // The match uses the raw server uid, not the fallback. DNCsList
                                // receives the JSON objects, not the entities. It is only assigned
                                // when the matching campaign has at least one DNC; otherwise it
                                // keeps its previous value. If several campaigns match, the last
                                // one wins.
                                if (jsonCampaign.campaign_uid == pluginManager.CampUID)
                                {
                                    pluginManager.DNCsList = jsonCampaign.dnc;
                                }
                            }
                            campaigns.Add(campaign);
                        }
                    }
                }
                else
                {
                    Utility.LogLine();
                    Utility.LogMessage("Response null for campaign/details/");
                    Utility.LogLine();
                }

                return campaigns;
            }
            catch (System.Exception ex)
            {
                Utility.LogExceptionMessage("CampaignService", "FetchCampains", ex);
                return null;
            }
        }
    }
}
