// Plays Visual Studio's part at check-in, which can't be had here: builds the pending check-in from the arguments,
// runs the JIRA issue keys policy on it with the settings an administrator would have saved, and prints its failures.
// Usage: PolicyHost.exe JIRA_URL "CHECK-IN COMMENT" [NOTE_NAME "NOTE VALUE"]
using System;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Examples
{
    public static class PolicyHost
    {
        public static int Main(string[] args)
        {
            // Notes are built only when both NOTE_NAME and its value are given. A name without a
            // value is dropped, and only the comment is scanned.
            var notes = args.Length > 3
                ? new[] { new CheckinNoteFieldValue { Name = args[2], Value = args[3] } }
                : new CheckinNoteFieldValue[0];
            // These fields stand in for what the policy's Edit window would have saved. Note
            // scanning is on only when a note was passed.
            var policy = new Evleno.TFS4JIRA.CheckInPolicy.JiraIssuesPolicy.JiraIssuesPolicy
            {
                JiraURL = args[0],
                ScanCheckInComment = true,
                ScanCheckInNote = notes.Length > 0,
                ScannedCheckInNoteName = notes.Length > 0 ? args[2] : ""
            };

            // Initialize must come before Evaluate, because it creates the helper that Evaluate
            // uses.
            policy.Initialize(new PendingCheckin(args[1], notes));
            var failures = policy.Evaluate();
            foreach (var failure in failures)
                Console.WriteLine(failure.Message);
            if (failures.Length == 0)
                Console.WriteLine("No policy failures: the check-in may go ahead.");
            // Exits with 1 when any failure is printed, so a script can tell that the check-in
            // would be blocked.
            return failures.Length > 0 ? 1 : 0;
        }
    }
}
