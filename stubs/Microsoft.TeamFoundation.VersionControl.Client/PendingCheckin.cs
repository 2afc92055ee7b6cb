// Stand-in for the pending check-in that Visual Studio's TFS client hands a policy: its comment and its check-in notes.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public interface IPendingCheckin
    {
        IPendingCheckinNotes CheckinNotes { get; }
        IPendingCheckinPendingChanges PendingChanges { get; }
    }

    public interface IPendingCheckinNotes
    {
        CheckinNote CheckinNotes { get; }
    }

    public interface IPendingCheckinPendingChanges
    {
        string Comment { get; }
    }

    public class CheckinNote
    {
        public CheckinNoteFieldValue[] Values { get; set; }
    }

    public class CheckinNoteFieldValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    //What the host builds at check-in from the pending changes window.
    public class PendingCheckin : IPendingCheckin, IPendingCheckinNotes, IPendingCheckinPendingChanges
    {
        public PendingCheckin(string comment, params CheckinNoteFieldValue[] checkinNotes)
        {
            Comment = comment;
            CheckinNotes = new CheckinNote { Values = checkinNotes };
        }

        public string Comment { get; }
        public CheckinNote CheckinNotes { get; }
        IPendingCheckinNotes IPendingCheckin.CheckinNotes => this;
        IPendingCheckinPendingChanges IPendingCheckin.PendingChanges => this;
    }
}
