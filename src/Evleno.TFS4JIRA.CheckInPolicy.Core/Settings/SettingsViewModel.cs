/*
 * Holds the settings window's state as bindable properties: the edit permissions, which texts are
 * scanned, the note names to pick from, and the error and success messages. Every setter goes
 * through Set, which raises PropertyChanged with that property's name so bound controls refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evleno.TFS4JIRA.CheckInPolicy.Settings
{
    /// <summary>
    /// What the settings window shows and binds.
    /// </summary>
    public class SettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Editing starts allowed but the JIRA URL starts locked, until a caller sets
        /// AllowEditJiraUrl.
        /// </summary>
        private bool allowEdit = true;
        private bool allowEditJiraUrl;
        private bool scanCheckInComment;
        private bool scanCheckInNote;
        private string scannedCheckInNoteName;
        private IEnumerable<string> checkInNoteNames;
        private string errorMessage;
        private string successMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool AllowEdit { get { return allowEdit; } set { Set(ref allowEdit, value); } }
        public bool AllowEditJiraUrl { get { return allowEditJiraUrl; } set { Set(ref allowEditJiraUrl, value); } }
        public bool ScanCheckInComment { get { return scanCheckInComment; } set { Set(ref scanCheckInComment, value); } }
        public bool ScanCheckInNote { get { return scanCheckInNote; } set { Set(ref scanCheckInNote, value); } }
        public string ScannedCheckInNoteName { get { return scannedCheckInNoteName; } set { Set(ref scannedCheckInNoteName, value); } }
        public IEnumerable<string> CheckInNoteNames { get { return checkInNoteNames; } set { Set(ref checkInNoteNames, value); } }
        public string ErrorMessage { get { return errorMessage; } set { Set(ref errorMessage, value); } }
        public string SuccessMessage { get { return successMessage; } set { Set(ref successMessage, value); } }

        /// <summary>
        /// The event is raised on every assignment, even when the value is unchanged.
        /// CallerMemberName supplies the calling property's name, such as "ErrorMessage".
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
