using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;
using Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper;

namespace Evleno.TFS4JIRA.CheckInPolicy.JiraIssuesPolicy
{
    [Serializable]
    public partial class JiraIssuesPolicy : PolicyBase
    {
        public JiraIssuesPolicy()
        {
            JiraURL = "";
            ScanCheckInComment = true;
            ScannedCheckInNoteName = "";
        }

        //Gets a value indicating whether the user can edit the Policy settings.
        public override bool CanEdit => true;

        public override string Description => "TFS4JIRA EVLENO JIRA Issue Keys Policy";

        //Gets a short, unique type name identifying the policy type.
        public override string Type => "JIRA Issue Key Policy";

        //Gets a human readable description explaining the policy.
        public override string TypeDescription => "This policy prevents users from checking in without associated issue keys";

        //Activates the Policy editor.
        public override bool Edit(IPolicyEditArgs policyEditArgs)
        {
            if (jiraIssuesPolicyHelper == null)
                jiraIssuesPolicyHelper = new JiraIssuesPolicyHelper();

            IEnumerable<string> legalCheckinNotesNames = 
                policyEditArgs.TeamProject.GetCheckinNoteFields().Select(note => note.Name);
            GlobalCheckInPolicySettings validGlobalCheckInPolicySettings = GetGlobalPolicySettings();
            if (jiraIssuesPolicyHelper.Edit(validGlobalCheckInPolicySettings, legalCheckinNotesNames))
            {
                JiraURL = validGlobalCheckInPolicySettings.JiraUrl;
                ScanCheckInComment = validGlobalCheckInPolicySettings.ScanCheckInComment;
                ScanCheckInNote = validGlobalCheckInPolicySettings.ScanCheckInNote;
                ScannedCheckInNoteName = validGlobalCheckInPolicySettings.ScannedCheckInNoteName;
                return true;
            }

            return false;
        }

        //Evaluate the Policy.
        public override PolicyFailure[] Evaluate()
        {
            IEnumerable<Tuple<string, string>> pendingCheckinNotesNamesAndValues = new Tuple<string, string>[0];

            if (PendingCheckin.CheckinNotes.CheckinNotes != null)
            {
                pendingCheckinNotesNamesAndValues = PendingCheckin.CheckinNotes.CheckinNotes.Values
                    .Select(note => new Tuple<string, string>(note.Name, note.Value));
            }

            IEnumerable<JiraIssuesPolicyFailure> jiraIssuesPolicyFailures = jiraIssuesPolicyHelper.
                Evaluate(GetGlobalPolicySettings(), PendingCheckin.PendingChanges.Comment, pendingCheckinNotesNamesAndValues)
                .Select(failure => new JiraIssuesPolicyFailure(failure, this));

            return jiraIssuesPolicyFailures.Cast<PolicyFailure>().ToArray();
        }

        //Activates the failure so that the user can resolve it.
        public override void Activate(PolicyFailure arg)
        {
            JiraIssuesPolicyFailure jiraIssuesPolicyFailure = arg as JiraIssuesPolicyFailure;
            if (jiraIssuesPolicyFailure != null && jiraIssuesPolicyHelper.
                Activate(GetGlobalPolicySettings(), jiraIssuesPolicyFailure.JiraPolicyFailureDetails))
            {
                OnPolicyStateChanged(Evaluate());
            }
        }

        //Allows the policy to display help for a particular failure.
        public override void DisplayHelp(PolicyFailure arg)
        {
            JiraIssuesPolicyFailure jiraIssuesPolicyFailure = arg as JiraIssuesPolicyFailure;
            if (jiraIssuesPolicyFailure != null)
            {
                jiraIssuesPolicyHelper.DisplayHelp(jiraIssuesPolicyFailure.JiraPolicyFailureDetails);
            }
        }

        //Performs runtime initialization of the policy with the pending changes that will be checked-in.
        public override void Initialize(IPendingCheckin pendingCheckin)
        {
            base.Initialize(pendingCheckin);

            //create instance of JiraIssuesPolicyHelper only after policy is fully initialized
            if (jiraIssuesPolicyHelper == null)
                jiraIssuesPolicyHelper = new JiraIssuesPolicyHelper();
        }

        private GlobalCheckInPolicySettings GetGlobalPolicySettings()
        {
            return new GlobalCheckInPolicySettings
            {
                JiraUrl = JiraURL,
                ScanCheckInComment = ScanCheckInComment,
                ScanCheckInNote = ScanCheckInNote,
                ScannedCheckInNoteName = ScannedCheckInNoteName
            };
        }

    }
}
