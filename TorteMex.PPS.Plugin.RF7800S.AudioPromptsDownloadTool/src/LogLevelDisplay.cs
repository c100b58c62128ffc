/*
 * Pairs a display string with a LogLevel value; both are fixed at construction and exposed only
 * through getters.
 */
namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class LogLevelDisplay
    {
        private LogLevel logLevel;
        private string logLevelDisplayName;
        public LogLevelDisplay(string logLevelDisplayName, LogLevel logLevel)
        {
            this.logLevelDisplayName = logLevelDisplayName;
            this.logLevel = logLevel;
        }

        public LogLevel LogLevelValue
        {
            get
            {
                return logLevel;
            }
        }

        public string LogLevelDisplayName
        {
            get
            {
                return logLevelDisplayName;
            }
        }
    }
     
}
