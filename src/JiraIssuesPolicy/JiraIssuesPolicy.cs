/*
 * Implements a Team Foundation check-in policy whose settings live in four serialized public
 * fields. Every helper call gets a fresh settings object built from those fields, and the helper
 * does the editing, evaluation and failure activation. Edit passes that copy and the team
 * project's check-in note names to the helper. The fields are written back only when the helper
 * accepts the edit. Evaluate passes the pending comment and the note name/value pairs, then wraps
 * each result as a policy failure. The helper is not serialized, so Initialize or Edit must create
 * it before Evaluate or Activate run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Microsoft.TeamFoundation.VersionControl.Client;
using Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper;

namespace Evleno.TFS4JIRA.CheckInPolicy.JiraIssuesPolicy
{
    [Serializable]
    public partial class JiraIssuesPolicy : PolicyBase
    {
        /// <summary>
        /// These four fields are the persisted policy settings; they change only through Edit.
        /// </summary>
        public string JiraURL = "";
        public bool ScanCheckInComment = true;
        public bool ScanCheckInNote = false;
        public string ScannedCheckInNoteName = "";

        private const string WikiHomeUrl = "https://wiki.example/issue-key-checkin-rule/Home";

        /// <summary>
        /// Excluded from serialization, so after the policy is loaded this stays null until
        /// Initialize or Edit creates it.
        /// </summary>
        [NonSerialized]
        private JiraIssuesPolicyHelper jiraIssuesPolicyHelper;

        //Gets a value indicating whether the user can edit the Policy settings.
        public override bool CanEdit
        {
            get { return true; }
        }

        public override string Description
        {
            get { return "TFS4JIRA EVLENO JIRA issue keys policy"; }
        }

        //Gets a short, unique type name identifying the policy type.
        public override string Type
        {
            get { return "JIRA Issue Key Policy"; }
        }

        //Gets a human readable description explaining the policy.
        public override string TypeDescription
        {
            get { return "This policy prevents users from checking in without associated issue keys"; }
        }

        //Activates the Policy editor.
        public override bool Edit(IPolicyEditArgs policyEditArgs)
        {
            if (jiraIssuesPolicyHelper == null)
            {
                jiraIssuesPolicyHelper = new JiraIssuesPolicyHelper();
            }

            var checkInNoteNames = from note in policyEditArgs.TeamProject.GetCheckinNoteFields()
                select note.Name;
            var jiraSettings = GetGlobalPolicySettings();
            
            // The helper edits the copy, so a rejected edit leaves the fields untouched and
            // returns false.
            if (jiraIssuesPolicyHelper.Edit(jiraSettings, checkInNoteNames))
            {
                JiraURL = jiraSettings.JiraUrl;
                ScanCheckInComment = jiraSettings.ScanCheckInComment;
                ScanCheckInNote = jiraSettings.ScanCheckInNote;
                ScannedCheckInNoteName = jiraSettings.ScannedCheckInNoteName;
                return true;
            }
            else
            {
                return false;
            }
        }

        //Evaluate the Policy.
        public override PolicyFailure[] Evaluate()
        {
            // Starts as an empty array so the helper gets an empty sequence, never null, when the
            // check-in has no notes.
            IEnumerable<Tuple<string, string>> checkInNotes = new Tuple<string, string>[0];
            if (PendingCheckin.CheckinNotes.CheckinNotes != null)
                checkInNotes = PendingCheckin.CheckinNotes.CheckinNotes.Values.Select(note => new Tuple<string, string>(note.Name, note.Value));

            // Each detail the helper returns becomes a JiraIssuesPolicyFailure that keeps the
            // detail for Activate.
            var failures = jiraIssuesPolicyHelper
                .Evaluate(GetGlobalPolicySettings(), PendingCheckin.PendingChanges.Comment, checkInNotes )
                .Select(failure => new JiraIssuesPolicyFailure(failure, this));
            return failures.Cast<PolicyFailure>().ToArray();
        }

        //Activates the failure so that the user can resolve it.
        public override void Activate(PolicyFailure arg)
        {
            // Only failures created by Evaluate carry details; any other failure is ignored.
            var failure = arg as JiraIssuesPolicyFailure;
            if (failure != null)
            {
                // When the helper reports the failure handled, the policy re-evaluates and
                // publishes the new failure list.
                if (jiraIssuesPolicyHelper.Activate(GetGlobalPolicySettings(), failure.JiraPolicyFailureDetails))
                    OnPolicyStateChanged(Evaluate());
            }
        }

        //Allows the policy to display help for a particular failure.
        public override void DisplayHelp(PolicyFailure failure)
        {
            try
            {
                // If the help page cannot be opened, the catch falls back to showing the failure's
                // own message.
                Process.Start(new ProcessStartInfo("explorer.exe", WikiHomeUrl));
            }
            catch (Exception)
            {
                MessageBox.Show(failure.Message, "Jira Issue Key Policy Help");
            }
        }

        //Performs runtime initialization of the policy with the pending changes that will be checked-in.
        public override void Initialize(IPendingCheckin pendingCheckin)
        {
            // The base call runs first so PendingCheckin is set before the helper is used.
            base.Initialize(pendingCheckin);

            //create instance of JiraIssuesPolicyHelper only after policy is fully initialized
            if (jiraIssuesPolicyHelper == null)
            {
                jiraIssuesPolicyHelper = new JiraIssuesPolicyHelper();
            }
        }

        /// <summary>
        /// Builds a new object on each call, so changes the helper makes never reach the fields
        /// unless Edit copies them back.
        /// </summary>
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
