/*
 * Campaign service contract that fetches campaigns and campaign contacts through a PluginManager;
 * the contacts call also takes a nullable sync time and a token.
 */
using Caltevel.Core.BusinessLogic;
using Caltevel.Core.Domain;
using System;
using System.Collections.Generic;

namespace Caltevel.Core.Services.Interfaces
{
    public interface ICampaignService
    {
        List<contact> FetchCampainContacts(DateTime? lastSyncDateTime, bool is_first_time_login, string token, PluginManager pluginManager);
        List<campaign> FetchCampains(PluginManager pluginManager);
    }
}
