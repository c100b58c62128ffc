/*
 * Keeps a text log on disk, where every write ends in AppendToLog. AppendToLog appends to the
 * resolved path under fileLock and, when enabled, also sends the text to the debug output. The
 * line, timestamp and memory helpers only format text and pass it down, so they share that lock
 * and the closed check. Reads, size and clearing take the same lock, so none of them runs during
 * an append.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TorteMex.Utility.Log
{
    /// <summary>
    /// Writes the log to a text file, one call at a time from any thread. LogProviderSingleton is
    /// the log that every part writes to; it discards everything until a LogProvider is set.
    /// </summary>
    public class LogProvider : ILogProvider
    {
        private static ILogProvider logProviderSingleton = new DummyLogProvider();

        private readonly object fileLock = new object();
        private readonly string logFileSpec;
        /// <summary>
        /// AppendTSLineToLog measures its offsets from this instant, taken when the instance is
        /// built.
        /// </summary>
        private readonly DateTime openTime = DateTime.Now;
        private bool useDebugChannel;
        private bool closed;

        public static ILogProvider LogProviderSingleton
        {
            get { return logProviderSingleton; }
            set { logProviderSingleton = value; }
        }

        /// <summary>
        /// Opens the log at logFileSpec; with append false an existing file is started afresh.
        /// </summary>
        public LogProvider(string logFileSpec, bool append)
        {
            // The path is resolved once against the current directory, so a later change of that
            // directory does not move the log.
            this.logFileSpec = Path.GetFullPath(logFileSpec);
            if (!append)
            {
                // This truncates or creates the file. With append true, nothing is touched until
                // the first write creates the file.
                File.WriteAllText(this.logFileSpec, string.Empty);
            }
        }

        public LogProvider(string logFolder, string logFileName, bool append)
            : this(Path.Combine(logFolder, logFileName), append)
        {
        }

        public void AppendToLog(string logText)
        {
            lock (fileLock)
            {
                if (!closed)
                {
                    // Each call opens, appends and closes the file, so no handle stays open
                    // between writes.
                    File.AppendAllText(logFileSpec, logText);
                    if (useDebugChannel)
                    {
                        Debug.Write(logText);
                    }
                }
            }
        }

        public void AppendLineToLog(string logLine)
        {
            AppendToLog(logLine + Environment.NewLine);
        }

        public void AppendTSLineToLog(string logLine)
        {
            // Example: a line logged 1500.7 ms after construction reads "1500 text", because the
            // cast drops the fraction.
            AppendLineToLog(string.Format("{0} {1}", (long)(DateTime.Now - openTime).TotalMilliseconds, logLine));
        }

        public void DoTimeStamp()
        {
            AppendLineToLog(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        public void ClearLog()
        {
            lock (fileLock)
            {
                // This also empties the file after CloseTheLog.
                File.WriteAllText(logFileSpec, string.Empty);
            }
        }

        public string GetLogString()
        {
            lock (fileLock)
            {
                // A log not yet written to with append true has no file, which gives an empty
                // string here.
                return File.Exists(logFileSpec) ? File.ReadAllText(logFileSpec) : string.Empty;
            }
        }

        public string GetLogFileSpec()
        {
            return logFileSpec;
        }

        public void UseDebugChannel(bool use)
        {
            useDebugChannel = use;
        }

        public void LogMemory(string context)
        {
            // GetTotalMemory(false) does not force a collection, so the figure can include garbage
            // not yet collected.
            AppendLineToLog(string.Format("{0}: {1} bytes in use", context, GC.GetTotalMemory(false)));
        }

        /// <summary>
        /// Later appends are dropped; the file stays as written.
        /// </summary>
        public void CloseTheLog()
        {
            lock (fileLock)
            {
                closed = true;
            }
        }

        public long GetLogSize()
        {
            lock (fileLock)
            {
                return File.Exists(logFileSpec) ? new FileInfo(logFileSpec).Length : 0;
            }
        }
    }
}
