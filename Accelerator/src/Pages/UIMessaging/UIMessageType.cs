namespace Accelerator.Pages.UIMessaging
{


    /// <summary>
	/// This enum represents the different types of messages that can be shown to the user
	/// </summary>
	public enum UIMessageType
	{
        /// <summary>
        /// Unused state of the enum
        /// </summary>
		None = 0,
        /// <summary>
        /// Represents informational messages that can be categorized as 'not important'
        /// </summary>
		Information = 1,
        /// <summary>
        /// Represents messages that gives a warning
        /// </summary>
		Warning = 2,
        /// <summary>
        /// Represents messages that requires user action as they will cause an operation to fail
        /// </summary>
		Error = 3
	}
}
