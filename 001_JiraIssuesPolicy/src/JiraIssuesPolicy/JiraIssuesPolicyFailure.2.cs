using Microsoft.TeamFoundation.VersionControl.Client;
using Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper;

namespace Evleno.TFS4JIRA.CheckInPolicy.JiraIssuesPolicy
{
    internal partial class JiraIssuesPolicyFailure : PolicyFailure
    {
        public JiraIssuesPolicyFailure(JiraPolicyFailureDetails jiraPolicyFailureDetails, IPolicyEvaluation policy)
            : base(jiraPolicyFailureDetails.Message, policy)
        {
            JiraPolicyFailureDetails = jiraPolicyFailureDetails;
        }
    }
}
