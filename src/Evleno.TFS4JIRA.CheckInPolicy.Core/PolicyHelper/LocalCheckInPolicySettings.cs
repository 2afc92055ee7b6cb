using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper
{
    /// <summary>
    /// Each user's own JIRA login, kept in the user's application data folder.
    /// </summary>
    public class LocalCheckInPolicySettings
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(LocalCheckInPolicySettings));

        public string JiraUrl { get; set; }
        public string Login { get; set; }
        /// <summary>
        /// This keeps the plain password out of the XML file; ProtectedPassword carries it instead.
        /// </summary>
        [XmlIgnore]
        public string Password { get; set; }

        //The password as the file holds it: encrypted for the current user (DPAPI), never in plain text.
        public string ProtectedPassword
        {
            // A null password is stored as empty. Only the same Windows user can unprotect the
            // value, so reading a file written by another user throws in the setter.
            get => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(Password ?? ""), null, DataProtectionScope.CurrentUser));
            set => Password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// One file per user holds one login. Saving a login for another URL replaces it.
        /// </summary>
        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Evleno", "TFS4JIRA", "LocalCheckInPolicySettings.xml");

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
                Serializer.Serialize(stream, this);
        }

        //The stored login when it was saved for this JIRA URL, else an empty one.
        public static LocalCheckInPolicySettings Load(string jiraUrl)
        {
            LocalCheckInPolicySettings settings = null;
            if (File.Exists(FilePath))
            {
                using (var stream = File.OpenRead(FilePath))
                    settings = (LocalCheckInPolicySettings) Serializer.Deserialize(stream);
            }

            if (settings == null || settings.JiraUrl != jiraUrl)
                settings = new LocalCheckInPolicySettings { Login = "", Password = "" };
            // Save then writes the login under the URL that was asked for.
            settings.JiraUrl = jiraUrl;
            return settings;
        }
    }
}
