namespace Evleno.TFS4JIRA.CheckInPolicy.PolicyHelper
{
    /// <summary>
    /// A check-in policy failure: where it has occurred and what the user is told.
    /// </summary>
    public class JiraPolicyFailureDetails
    {
        /// <summary>
        /// FailureType decides whether Activate offers the settings window. Message is the text the
        /// user sees.
        /// </summary>
        public JiraPolicyFailureDetails(JiraPolicyFailureType failureType, string message)
        {
            FailureType = failureType;
            Message = message;
        }

        public JiraPolicyFailureType FailureType { get; private set; }
        public string Message { get; private set; }
    }
}
