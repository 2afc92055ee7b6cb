/*
 * Shows and edits the check-in policy settings in a dialog. The constructor copies the URL and
 * credentials from the local settings into the input fields, and builds a view model from the
 * global settings, choosing which check-in note to preselect. Save writes the edited values back
 * into both settings objects and closes with a true dialog result, while Cancel closes without
 * touching them. Test checks a connection on a background worker using the values currently typed
 * in, then shows either an error or a success message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Evleno.TFS4JIRA.CheckInPolicy.JIRA;
using Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper;
using Evleno.TFS4JIRA.CheckInPolicy.Properties;

namespace Evleno.TFS4JIRA.CheckInPolicy.Settings
{
    public partial class SettingsWindow
    {
        public SettingsViewModel SettingsViewModel { get; private set; }
        public LocalCheckInPolicySettings LocalSettings { get; private set; }
        public GlobalCheckInPolicySettings GlobalSettings { get; private set; }

        public SettingsWindow(GlobalCheckInPolicySettings globalCheckInPolicySettings,
            LocalCheckInPolicySettings localCheckInPolicySettings,
            IEnumerable<string> checkInNoteNames,
            bool allowEditJiraUrl)
        {
            InitializeComponent();
            ShowInTaskbar = false;

            LocalSettings = localCheckInPolicySettings;
            GlobalSettings = globalCheckInPolicySettings;

            JiraUrl.Text = localCheckInPolicySettings.JiraUrl;
            Login.Text = localCheckInPolicySettings.Login;
            Password.Password = localCheckInPolicySettings.Password;

            // The names are materialised once so they can be counted, searched and indexed below
            // without enumerating the source again.
            var names = checkInNoteNames.ToArray();

            SettingsViewModel = new SettingsViewModel
            {
                AllowEditJiraUrl = allowEditJiraUrl
            };

            // With no notes defined, a single placeholder entry is shown and note scanning is
            // switched off.
            if (names.Length == 0)
            {
                names = new[] {" -- No check-in notes defined --"};
                SettingsViewModel.ScanCheckInNote = false;
                SettingsViewModel.ScannedCheckInNoteName = names[0];
            }
            else if (!names.Contains(globalCheckInPolicySettings.ScannedCheckInNoteName))
            {
                // The saved note name is not among the current notes, so the first note is
                // preselected instead, keeping the saved scan flag; for example, names {"A","B"}
                // with saved name "C" select "A".
                SettingsViewModel.ScanCheckInNote = globalCheckInPolicySettings.ScanCheckInNote;
                SettingsViewModel.ScannedCheckInNoteName = names[0];
            }
            else
            {
                SettingsViewModel.ScanCheckInNote = globalCheckInPolicySettings.ScanCheckInNote;
                SettingsViewModel.ScannedCheckInNoteName = globalCheckInPolicySettings.ScannedCheckInNoteName;
            }

            SettingsViewModel.CheckInNoteNames = names;
            SettingsViewModel.ScanCheckInComment = globalCheckInPolicySettings.ScanCheckInComment;
            DataContext = SettingsViewModel;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The caller reads this true result to tell that the settings objects were changed.
            DialogResult = true;

            LocalSettings.JiraUrl = JiraUrl.Text;
            LocalSettings.Login = Login.Text;
            LocalSettings.Password = Password.Password;

            // The URL goes into both objects, but the login and password are stored only in the
            // local settings.
            GlobalSettings.JiraUrl = JiraUrl.Text;
            GlobalSettings.ScanCheckInComment = ScanCheckInComment.IsChecked.GetValueOrDefault();
            GlobalSettings.ScanCheckInNote = ScanCheckInNote.IsChecked.GetValueOrDefault();
            // When no notes exist, the selected item is the placeholder text, which is stored as
            // the name.
            GlobalSettings.ScannedCheckInNoteName = (string) ScannedCheckInNoteName.SelectedItem;

            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            // Editing is disabled for the whole test and re-enabled in the completion handler.
            SettingsViewModel.AllowEdit = false;
            SettingsViewModel.ErrorMessage = "";
            SettingsViewModel.SuccessMessage = "";
            pictureBoxLoading.Image = Properties.Resources.Animation;

            var worker = new BackgroundWorker();
            worker.DoWork += (s, ev) =>
            {
                // The argument is a fresh object built from the field text, so the worker reads no
                // controls and leaves LocalSettings unchanged.
                var credentials = (LocalCheckInPolicySettings) ev.Argument;
                var connection = new JiraConnection(credentials);
                ev.Result = connection.TestConnection();
            };
            worker.RunWorkerCompleted += (s, ev) =>
            {
                // A null result counts as success: the error is cleared and the success text is
                // set. Any other string is shown as the error.
                SettingsViewModel.ErrorMessage = (string) ev.Result;
                SettingsViewModel.SuccessMessage = ev.Result == null ? "Successfully connected to JIRA server" : "";
                SettingsViewModel.AllowEdit = true;
                pictureBoxLoading.Image = null;
            };
            worker.RunWorkerAsync(new LocalCheckInPolicySettings
            {
                JiraUrl = JiraUrl.Text,
                Login = Login.Text,
                Password = Password.Password
            });
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // This opens the wiki address from the resources through explorer.exe rather than the
            // link's own target.
            Process.Start(new ProcessStartInfo("explorer.exe", Properties.Resources.WikiHomeUrl));
        }
    }
}
