namespace Accelerator.Utilities
{

	/// <summary>
	/// This enum represents the different types of logging that there can be.<br/>
	/// The list is used to distinct the log entries with another color or type in the log
	/// </summary>
	public enum LogType
	{
		/// <summary>
		/// A normal log entry<br/>
		/// Black text
		/// </summary>
		Normal,
		/// <summary>
		/// A system log entry<br/>
		/// Overline with regular color text
		/// </summary>
		System,
		/// <summary>
		/// A error log entry<br/>
		/// This entry is supposed to be a critical error which stops the program<br/>
		/// Underlines with red color text
		/// </summary>
		Error,
		/// <summary>
		/// A notification log entry<br/>
		/// Gray text without underline
		/// </summary>
		Notify,
		/// <summary>
		/// A warning log entry<br/>
		/// Symbolizes a possible error. Purple color text without underline
		/// </summary>
		Warning
	}
}
