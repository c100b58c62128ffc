namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Types of messages to be logged
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Each level is a separate bit, and values rise with severity.
		/// </summary>
		Info = 0x01,
		Info_Important = 0x04,
		Info_Critical = 0x08,
		Warning = 0x80,
		Error = 0x400
	}
}
