namespace Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper
{
	/// <summary>
    /// An enum representing system part in which a check-in policy failure has occurred.
	/// </summary>
	public enum JiraPolicyFailureType
	{
		/// <summary>
		/// Implicit values start at 0, so reordering members changes their numbers.
		/// </summary>
		CONFIGURATION_ERROR,
		NO_JIRA_URL,
		NO_CREDENTIALS,
		NO_ISSUE_KEYS,
		ISSUE_NOT_FOUND
	}
}
