namespace Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper
{
    /// <summary>
    /// The policy settings that the administrator saves with the policy.
    /// </summary>
    public class GlobalCheckInPolicySettings
    {
        /// <summary>
        /// An empty or null URL makes Evaluate fail with NO_JIRA_URL before any other check.
        /// </summary>
        public string JiraUrl { get; set; }
        public bool ScanCheckInComment { get; set; }
        public bool ScanCheckInNote { get; set; }
        public string ScannedCheckInNoteName { get; set; }
    }
}
