/*
 * Gives a new policy its defaults: an empty JIRA URL and note name, with check-in comment scanning
 * switched on.
 */
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Evleno.TFS4JIRA.CheckInPolicy.JiraIssuesPolicy
{
    public partial class JiraIssuesPolicy : PolicyBase
    {
        public JiraIssuesPolicy()
        {
            // The text settings start as empty strings rather than null.
            JiraURL = "";
            ScanCheckInComment = true;
            ScannedCheckInNoteName = "";
        }

    }
}
