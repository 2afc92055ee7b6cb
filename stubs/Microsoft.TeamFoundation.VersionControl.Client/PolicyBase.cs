// Stand-in for the check-in policy API of Visual Studio's TFS client (Microsoft.TeamFoundation.VersionControl.Client),
// which no registry serves: only the members that JiraIssuesPolicy uses, so that the policy builds and runs outside Visual Studio.
using System;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public interface IPolicyEvaluation
    {
        void Initialize(IPendingCheckin pendingCheckin);
        PolicyFailure[] Evaluate();
    }

    [Serializable]
    public abstract class PolicyBase : IPolicyEvaluation
    {
        //Raised with the new failures when the policy evaluated again; the host shows them.
        [field: NonSerialized]
        public event Action<PolicyFailure[]> PolicyStateChanged;

        [field: NonSerialized]
        protected IPendingCheckin PendingCheckin { get; private set; }

        public abstract bool CanEdit { get; }
        public abstract string Description { get; }
        public abstract string Type { get; }
        public abstract string TypeDescription { get; }
        public abstract bool Edit(IPolicyEditArgs policyEditArgs);
        public abstract PolicyFailure[] Evaluate();
        public abstract void Activate(PolicyFailure failure);
        public abstract void DisplayHelp(PolicyFailure failure);

        public virtual void Initialize(IPendingCheckin pendingCheckin)
        {
            PendingCheckin = pendingCheckin;
        }

        protected void OnPolicyStateChanged(PolicyFailure[] failures)
        {
            PolicyStateChanged?.Invoke(failures);
        }
    }

    public class PolicyFailure
    {
        public PolicyFailure(string message, IPolicyEvaluation policy)
        {
            Message = message;
            Policy = policy;
        }

        public string Message { get; }
        public IPolicyEvaluation Policy { get; }
    }

    public interface IPolicyEditArgs
    {
        TeamProject TeamProject { get; }
    }

    //Handed in by the host: the team project whose policy is edited.
    public abstract class TeamProject
    {
        public abstract CheckinNoteFieldDefinition[] GetCheckinNoteFields();
    }

    public class CheckinNoteFieldDefinition
    {
        public string Name { get; set; }
    }
}
