namespace TorteMex.Utility.Log
{
    /// <summary>
    /// Provides an interface to interface with PI Logs that provide
    /// background formatting already.
    /// </summary>
    public interface ILogProvider
    {
        /// <summary>
        /// Append text to the log.
        /// </summary>
        /// <param name="logText"></param>
        void AppendToLog(string logText);

        /// <summary>
        /// Append a line to the log.
        /// </summary>
        /// <param name="logLine"></param>
        void AppendLineToLog(string logLine);

        /// <summary>
        /// Append the number of milliseconds since
        /// the Log was opened, and a line to the log
        /// </summary>
        /// <param name="logLine">the line to log</param>
        void AppendTSLineToLog(string logLine);

        /// <summary>
        /// Puts a time-stamp line in the log.
        /// </summary>
        void DoTimeStamp();

        /// <summary>
        /// Clears the log.
        /// </summary>
        void ClearLog();

        /// <summary>
        /// Retreives the entire log contents as a string.
        /// </summary>
        /// <returns></returns>
        string GetLogString();

        /// <summary>
        /// Gets the log file specification associated with the current
        /// log in use.
        /// </summary>
        /// <returns></returns>
        string GetLogFileSpec();

        /// <summary>
        /// Sets or resets the use debug channel flag.
        /// </summary>
        /// <param name="use">True=Use debug channel, False=Use channel 0</param>
        void UseDebugChannel(bool use);

        /// <summary>
        /// Log the memory.
        /// </summary>
        /// <param name="context"></param>
        void LogMemory(string context);

        /// <summary>
        /// Kills the handle to the log.
        /// </summary>
        void CloseTheLog();

        /// <summary>
        /// Gets the size of the log's file or memory
        /// occupied.
        /// </summary>
        /// <returns></returns>
        long GetLogSize();
    }
}
