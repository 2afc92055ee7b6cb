using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Evleno.TFS4JIRA.CheckInPolicy.JIRA;
using Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper;
using Microsoft.TeamFoundation.VersionControl.Client;
using Xunit;

namespace JiraIssuesPolicy.Tests
{
    public class JiraIssuesPolicyTests
    {
        private static readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

        static JiraIssuesPolicyTests()
        {
            //the logins that the tests save go to a temporary folder, not the user's own
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            Stubs.JiraServer.Start(Url, "alice:secret", new[] { "ABC-1", "ABC-2" });
        }

        [Fact]
        public void CheckInPassesWithKnownKeysAndFailsNamingAnUnknownKey()
        {
            SaveLogin(Url, "secret");
            // The saved file must not contain the plain password, since Password is not serialized
            // and only its encrypted form is written.
            Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evleno", "TFS4JIRA", "LocalCheckInPolicySettings.xml")));
            var policy = new Evleno.TFS4JIRA.CheckInPolicy.JiraIssuesPolicy.JiraIssuesPolicy { JiraURL = Url };

            policy.Initialize(new PendingCheckin("ABC-1 and ABC-2 fixed"));
            Assert.Empty(policy.Evaluate());

            policy.Initialize(new PendingCheckin("ABC-1, ABC-9 and ABC-9 again"));
            // ABC-1 exists and ABC-9 is named twice, so Distinct leaves exactly one failure.
            Assert.Contains("ABC-9", Assert.Single(policy.Evaluate()).Message);
        }

        [Fact]
        public void SettingsAndScannedTextRules()
        {
            SaveLogin(Url, "secret");
            Assert.Equal(new[] { JiraPolicyFailureType.NO_JIRA_URL }, Evaluate("", true, false, "ABC-1"));
            // When neither the comment nor a note is scanned, there is nothing to check.
            Assert.Equal(new[] { JiraPolicyFailureType.CONFIGURATION_ERROR }, Evaluate(Url, false, false, "ABC-1"));
            // "Reviewer" is not the name of the only note, Issue.
            Assert.Equal(new[] { JiraPolicyFailureType.CONFIGURATION_ERROR }, Evaluate(Url, true, true, "ABC-1", "Reviewer"));
            // Lowercase, no digits, no word boundary and a leading digit each fail the key
            // pattern.
            Assert.Equal(new[] { JiraPolicyFailureType.NO_ISSUE_KEYS }, Evaluate(Url, true, false, "abc-1, ABC-, xABC-1, 1A-2"));
            // The comment is not scanned, and the Issue note holds ABC-2, which exists.
            Assert.Empty(Evaluate(Url, false, true, "ABC-9 is not scanned"));
        }

        [Fact]
        public void LoginRules()
        {
            SaveLogin(Url, "secret");
            // Load gives an empty login because the saved login belongs to a different URL.
            Assert.Equal(new[] { JiraPolicyFailureType.NO_CREDENTIALS }, Evaluate(Url + "other/", true, false, "ABC-1"));

            SaveLogin(Url, "wrong");
            Assert.Equal(new[] { JiraPolicyFailureType.CONFIGURATION_ERROR }, Evaluate(Url, true, false, "ABC-1"));
        }

        [Fact]
        public void TestConnection()
        {
            // The URL has no trailing slash, to show that Get adds the separator itself.
            var login = new LocalCheckInPolicySettings { JiraUrl = Url.TrimEnd('/'), Login = "alice", Password = "secret" };
            Assert.Null(new JiraConnection(login).TestConnection());

            login.Password = "wrong";
            Assert.NotNull(new JiraConnection(login).TestConnection());

            // Nothing listens on this port, so the request fails without an HTTP response and
            // TestConnection returns the caught error.
            login.JiraUrl = "http://127.0.0.1:" + FreePort() + "/";
            Assert.NotNull(new JiraConnection(login).TestConnection());
        }

        private static JiraPolicyFailureType[] Evaluate(string jiraUrl, bool scanComment, bool scanNote, string comment,
            string scannedNoteName = "Issue")
        {
            var settings = new GlobalCheckInPolicySettings
            {
                JiraUrl = jiraUrl,
                ScanCheckInComment = scanComment,
                ScanCheckInNote = scanNote,
                ScannedCheckInNoteName = scannedNoteName
            };
            return new JiraIssuesPolicyHelper().Evaluate(settings, comment, new[] { Tuple.Create("Issue", "ABC-2") })
                .Select(failure => failure.FailureType).ToArray();
        }

        private static void SaveLogin(string jiraUrl, string password)
        {
            new LocalCheckInPolicySettings { JiraUrl = jiraUrl, Login = "alice", Password = password }.Save();
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, and stopping the listener releases it for
            // the caller.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
