/*
 * Checks a JIRA login and looks up issue keys by sending GET requests to the JIRA REST API and
 * keeping only the HTTP status of each answer. TestConnection and IssueExists both go through Get,
 * which builds the address from the settings' JiraUrl and sends the settings' login and password
 * with every request.
 */
using System;
using System.Net;
using System.Text;
using Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper;

namespace Evleno.TFS4JIRA.CheckInPolicy.JIRA
{
    /// <summary>
    /// Asks the JIRA REST API with the user's login.
    /// </summary>
    public class JiraConnection
    {
        private readonly LocalCheckInPolicySettings settings;

        public JiraConnection(LocalCheckInPolicySettings settings)
        {
            this.settings = settings;
        }

        //null when JIRA accepts the login, else what went wrong.
        public string TestConnection()
        {
            try
            {
                // This endpoint returns the logged-in user, so a 200 means the server was reached
                // and the login was accepted.
                var status = Get("rest/api/2/myself");
                if (status == HttpStatusCode.OK)
                    return null;
                return status == HttpStatusCode.Unauthorized
                    ? "JIRA refused the login: check the login and password."
                    : "JIRA answered " + (int) status + " " + status + ".";
            }
            catch (Exception e)
            {
                // This also catches errors that Get lets through, such as a refused connection,
                // because no HTTP response comes with them.
                return "Could not reach the JIRA server at " + settings.JiraUrl + ": " + e.Message;
            }
        }

        public bool IssueExists(string key)
        {
            // Escaping keeps the key inside one path segment. Any status other than 200, such as
            // 401 or 500, counts as missing, and exceptions reach the caller.
            return Get("rest/api/2/issue/" + Uri.EscapeDataString(key)) == HttpStatusCode.OK;
        }

        private HttpStatusCode Get(string path)
        {
            var request = WebRequest.CreateHttp(settings.JiraUrl.TrimEnd('/') + "/" + path);
            // Setting the header directly sends the login on the first request instead of waiting
            // for a 401 challenge.
            request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(settings.Login + ":" + settings.Password));
            try
            {
                using (var response = (HttpWebResponse) request.GetResponse())
                    return response.StatusCode;
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                using (response)
                    return response.StatusCode;
            }
        }
    }
}
