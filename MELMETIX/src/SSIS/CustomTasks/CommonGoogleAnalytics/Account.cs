/*
 * An Analytics account the signed-in user can read, with its views. GetAccounts reads the
 * Management API's account summaries (following nextLink pages); when Google refuses, it returns
 * one account whose RequestErrorFromGoogle holds the refusal.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MELMETIX.SSIS.CustomTasks.Models;

namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    public class Account
    {
        public Account()
        {
            // The list starts empty, so callers never see null; the private setter stops outside
            // code from replacing the list, but its contents can still change.
            profiles = new List<Profile>();
        }

        public string id { get; set; }

        public string name { get; set; }

        public string username { get; set; }

        public List<Profile> profiles { get; private set; }

        /// <summary>
        /// Null on every account read successfully; set only on the single account returned for a
        /// failure.
        /// </summary>
        public GoogleError RequestErrorFromGoogle { get; private set; }

        public static List<Account> GetAccounts(OauthConnection connection)
        {
            List<Account> accounts = new List<Account>();
            // ApiUri always ends with exactly one slash, so the relative path joins cleanly.
            string url = GoogleSettings.ApiUri + "management/accountSummaries";
            try
            {
                while (url != null)
                {
                    // An expired access token is not refreshed here; Google's refusal comes back
                    // as the failure account.
                    ServiceResponse response = ServiceRequest.Send("GET", url, "Bearer " + connection.state.AccessToken, null, null);
                    // A failure on any page discards the accounts already gathered from earlier
                    // pages.
                    if (!response.IsSuccess)
                    {
                        Account failed = new Account();
                        failed.RequestErrorFromGoogle = new GoogleError() { ErrorReason = response.ErrorReason, DisplayMessage = response.ErrorMessage };
                        return new List<Account>() { failed };
                    }
                    Dictionary<string, object> json = response.Json;
                    foreach (Dictionary<string, object> item in Items(json, "items"))
                    {
                        Account account = new Account();
                        account.id = Convert.ToString(item["id"]);
                        account.name = Convert.ToString(item["name"]);
                        // The username is read from the page-level response, so every account on a
                        // page gets the same value.
                        account.username = Convert.ToString(json["username"]);
                        foreach (Dictionary<string, object> property in Items(item, "webProperties"))
                        {
                            foreach (Dictionary<string, object> view in Items(property, "profiles"))
                            {
                                // Views are flattened across web properties, and each view keeps
                                // its property's name. Two properties with two and one views give
                                // three profiles.
                                account.profiles.Add(new Profile() { id = Convert.ToString(view["id"]), name = Convert.ToString(view["name"]), webPropertyName = Convert.ToString(property["name"]) });
                            }
                        }
                        accounts.Add(account);
                    }
                    // The loop ends on the first page without nextLink, whose value is used as a
                    // full URL.
                    url = json.ContainsKey("nextLink") ? Convert.ToString(json["nextLink"]) : null;
                }
            }
            catch (WebException ex)
            {
                Account failed = new Account();
                // ex.Status becomes the reason, such as "Timeout". Exceptions other than
                // WebException, such as a missing "id" key, propagate.
                failed.RequestErrorFromGoogle = new GoogleError() { ErrorReason = ex.Status.ToString(), DisplayMessage = ex.Message };
                return new List<Account>() { failed };
            }
            return accounts;
        }

        /// <summary>
        /// A missing key or a non-array value yields nothing. A non-dictionary element throws only
        /// when the lazy sequence reaches it.
        /// </summary>
        private static IEnumerable<Dictionary<string, object>> Items(Dictionary<string, object> json, string key)
        {
            object[] items = json.ContainsKey(key) ? json[key] as object[] : null;
            foreach (object item in items ?? new object[0])
            {
                yield return (Dictionary<string, object>)item;
            }
        }
    }
}
