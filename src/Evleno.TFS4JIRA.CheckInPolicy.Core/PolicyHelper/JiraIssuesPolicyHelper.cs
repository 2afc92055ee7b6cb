/*
 * Decides whether a check-in passes the JIRA issue keys policy, and opens the settings window.
 * Evaluate runs its checks in a fixed order and returns a single failure at the first one that
 * fails: the URL, the texts to scan, whether any key appears, the stored login, and the
 * connection. Only after all of these pass does it look up each key in JIRA. Edit and Activate
 * both go through ShowSettingsWindow, which saves the user's local login only when the dialog is
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Evleno.TFS4JIRA.CheckInPolicy.JIRA;
using Evleno.TFS4JIRA.CheckInPolicy.Settings;

namespace Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper
{
    /// <summary>
    /// The rules of the JIRA issue keys policy, and the settings window that configures it.
    /// </summary>
    public class JiraIssuesPolicyHelper
    {
        /// <summary>
        /// A key is an uppercase letter, then uppercase letters, digits or underscores, a hyphen
        /// and digits. "ABC-12" and "A_1-3" match. "abc-1", "ABC-" and "1A-2" don't, and neither
        /// does "xABC-1", since there is no word boundary before its A.
        /// </summary>
        private static readonly Regex IssueKeyRegex = new Regex(@"\b[A-Z][A-Z0-9_]*-[0-9]+\b");

        public IEnumerable<JiraPolicyFailureDetails> Evaluate(GlobalCheckInPolicySettings settings, string comment,
            IEnumerable<Tuple<string, string>> checkInNotes)
        {
            if (string.IsNullOrEmpty(settings.JiraUrl))
                return Failure(JiraPolicyFailureType.NO_JIRA_URL, "No JIRA URL is set: ask the administrator to configure the JIRA issue keys policy.");

            var scannedTexts = new List<string>();
            if (settings.ScanCheckInComment)
                scannedTexts.Add(comment ?? "");
            if (settings.ScanCheckInNote)
            {
                // Note names are compared exactly, including case, and the first note with the
                // name wins.
                var note = checkInNotes.FirstOrDefault(n => n.Item1 == settings.ScannedCheckInNoteName);
                if (note == null)
                    return Failure(JiraPolicyFailureType.CONFIGURATION_ERROR, "The check-in note '" + settings.ScannedCheckInNoteName + "' that the policy scans is not defined.");
                scannedTexts.Add(note.Item2 ?? "");
            }

            if (scannedTexts.Count == 0)
                return Failure(JiraPolicyFailureType.CONFIGURATION_ERROR, "The policy scans neither the check-in comment nor a check-in note.");

            // Distinct means "ABC-9 and ABC-9 again" causes one lookup and gives one failure.
            var issueKeys = scannedTexts.SelectMany(text => IssueKeyRegex.Matches(text).Cast<Match>())
                .Select(match => match.Value).Distinct().ToList();
            if (issueKeys.Count == 0)
                return Failure(JiraPolicyFailureType.NO_ISSUE_KEYS, "Name at least one JIRA issue key, such as ABC-12.");

            // The login is checked only after keys are found, so a check-in without keys reports
            // NO_ISSUE_KEYS even when no login is saved.
            var localSettings = LocalCheckInPolicySettings.Load(settings.JiraUrl);
            if (string.IsNullOrEmpty(localSettings.Login))
                return Failure(JiraPolicyFailureType.NO_CREDENTIALS, "Enter your JIRA login for " + settings.JiraUrl + ".");

            var connection = new JiraConnection(localSettings);
            // IssueExists treats a 401 like a 404. Testing first therefore turns a refused login
            // into one CONFIGURATION_ERROR instead of a not-found failure for every key.
            var error = connection.TestConnection();
            if (error != null)
                return Failure(JiraPolicyFailureType.CONFIGURATION_ERROR, error);

            // Each key costs one request, and an empty list means the check-in passes.
            return issueKeys.Where(key => !connection.IssueExists(key))
                .Select(key => new JiraPolicyFailureDetails(JiraPolicyFailureType.ISSUE_NOT_FOUND, "JIRA issue " + key + " does not exist."))
                .ToList();
        }

        public bool Edit(GlobalCheckInPolicySettings settings, IEnumerable<string> checkInNoteNames)
        {
            return ShowSettingsWindow(settings, checkInNoteNames, true);
        }

        //Lets the user enter a JIRA login for the failures that a login can mend.
        public bool Activate(GlobalCheckInPolicySettings settings, JiraPolicyFailureDetails details)
        {
            // These are the only failure types a login can mend. The window opens with the JIRA
            // URL locked and offers only the note name already chosen.
            if (details.FailureType != JiraPolicyFailureType.NO_CREDENTIALS && details.FailureType != JiraPolicyFailureType.CONFIGURATION_ERROR)
                return false;
            return ShowSettingsWindow(settings, new[] { settings.ScannedCheckInNoteName }, false);
        }

        private static bool ShowSettingsWindow(GlobalCheckInPolicySettings settings, IEnumerable<string> checkInNoteNames, bool allowEditJiraUrl)
        {
            var localSettings = LocalCheckInPolicySettings.Load(settings.JiraUrl);
            // ShowDialog returns a nullable bool, so both null and false count as cancel, and the
            // stored login is left as it was.
            if (new SettingsWindow(settings, localSettings, checkInNoteNames, allowEditJiraUrl).ShowDialog() != true)
                return false;
            localSettings.Save();
            return true;
        }

        private static IEnumerable<JiraPolicyFailureDetails> Failure(JiraPolicyFailureType failureType, string message)
        {
            return new[] { new JiraPolicyFailureDetails(failureType, message) };
        }
    }
}
