namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Types of messages to be logged
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Each level above Debug is a separate bit, and values rise with severity. The other
		/// names are the ones the SUS parts use for the same level.
		/// </summary>
		Debug = 0x00,
		Info = 0x01,
		Info_Important = 0x04,
		Info_Critical = 0x08,
		Warning = 0x80,
		Error = 0x400,
		Fatal = 0x800,
		/// <summary>
		/// Written whatever the current log level.
		/// </summary>
		FORCE = 0x1000,

		DEBUG = Debug,
		debug = Debug,
		VERBOSE = Debug,
		FINEST = Debug,
		Detail = Debug,
		LOG_DETAILED = Debug,
		EntryFlow = Debug,
		Function = Debug,
		All = Debug,
		INFO = Info,
		LOG_NORMAL = Info,
		infoNormal = Info,
		Diagnostic = Info,
		NETWORKCOM = Info,
		FIRMWARE = Info,
		LogLevelRadio = Info,
		infoHigh = Info_Important,
		Critical = Info_Critical,
		WARNING = Warning,
		Warn = Warning,
		ERROR = Error,
		LOG_ERROR = Error,
		EXCEPTION = Error,
		EXCP = Error,
		SEVERE = Error,
		FatalError = Fatal
	}
}
