/*
 * Reduces websites and email addresses to a domain string. Both helpers log and swallow errors and
 * return a fallback value instead of throwing.
 */
using Caltevel.Core.Domain;
using Caltevel.Core.Helpers;
using Caltevel.Core.JSON;


using System;
using System.Text.RegularExpressions;

namespace Caltevel.Core.Extensions
{
    public static class DncEqualsExtension
    {
        public static string getDomain(string website)
        {
            string domain = string.Empty;
            try
            {
                string pattern = @"^(https?://)?(www\.)?";
                string replacement = "";
                Regex regEx = new Regex(pattern, RegexOptions.IgnoreCase);
                domain = regEx.Replace(website, replacement);
            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("DncEqualsExtension", "getDomain", ex);
            }

            return domain.Trim().ToLower();
        }

        public static string getdomainNameByEmail(string email)
        {
            string domain = "invalid";
            try
            {
                email = email.ToLower();
                var m = new System.Net.Mail.MailAddress(email);
                domain = m.Host;

            }
            catch (Exception ex)
            {
                Utility.LogExceptionMessage("DncEqualsExtension", "getDomain", ex);
            }


            return domain;
        }
    }
}
