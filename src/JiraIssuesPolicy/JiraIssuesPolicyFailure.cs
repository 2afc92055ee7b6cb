/*
 * Wraps a helper failure detail as a policy failure, using its Message as the shown text and
 * keeping the whole detail so Activate can hand it back to the helper.
 */
using Microsoft.TeamFoundation.VersionControl.Client;
using Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper;

namespace Evleno.TFS4JIRA.CheckInPolicy.JiraIssuesPolicy
{
    internal class JiraIssuesPolicyFailure : PolicyFailure
    {
        #region ctor

        public JiraIssuesPolicyFailure(JiraPolicyFailureDetails jiraPolicyFailureDetails,
            IPolicyEvaluation policy) : base(jiraPolicyFailureDetails.Message, policy)
        {
            JiraPolicyFailureDetails = jiraPolicyFailureDetails;
        }

        #endregion

        #region public properties

        public JiraPolicyFailureDetails JiraPolicyFailureDetails { get; private set; }

        #endregion
    }
}
