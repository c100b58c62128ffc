namespace TorteMex.Utility.Log
{
    /// <summary>
    /// The log used while logging is off: it keeps nothing and has no file.
    /// </summary>
    public class DummyLogProvider : ILogProvider
    {
        public void AppendToLog(string logText) { }
        public void AppendLineToLog(string logLine) { }
        public void AppendTSLineToLog(string logLine) { }
        public void DoTimeStamp() { }
        public void ClearLog() { }
        public string GetLogString() { return string.Empty; }
        public string GetLogFileSpec() { return string.Empty; }
        public void UseDebugChannel(bool use) { }
        public void LogMemory(string context) { }
        public void CloseTheLog() { }
        public long GetLogSize() { return 0; }
    }
}
