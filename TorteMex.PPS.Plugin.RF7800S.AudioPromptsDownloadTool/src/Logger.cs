/*
 * Writes timestamped lines to a set of rotating text files in the Logs folder under the user data
 * path. The static constructor runs first: it creates the folder, or trims old files and picks the
 * index to resume from. Each Log call asks GetGoodFilePath for the current file, which moves to
 * the next index once the file reaches the size limit. Indices wrap and CleanupOldLogs bounds the
 * folder's file count. All writing happens under one lock, and Log swallows every exception raised
 * while writing.
 */
namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.IO;

    public static class Logger
    {
        private static readonly string LOGDIR = "Logs";
        private static readonly string LOGFILE_BASENAME = "log";
        private static readonly string LOGFILEEXT = "txt";
        /// <summary>
        /// 1024 * 1024 = 1,048,576 bytes; GetGoodFilePath rolls over once a file is at or above
        /// this size.
        /// </summary>
        private static readonly long MAXSIZE_IN_BYTES = 1024 * 1024; // 1MByte
        /// <summary>
        /// Width of the numeric suffix. With 1 the names run from log0.txt to log9.txt, and
        /// NextLogFileNum wraps modulo 10.
        /// </summary>
        private static readonly int NUM_LOGFILE_DIGITS = 1;
        private static readonly int MAX_NUM_LOGFILES = 5;

        private static object logLock = new object();             // Lock synchronization object
        private static string logDirPath;
        private static FileStream logFileStream;
        private static int logFileNum = 0;

        private static string formatStringPlaceholder = String.Empty;
        /// <summary>
        /// Public and mutable; Log writes a message only when its level, cast to int, is at least
        /// this value.
        /// </summary>
        public static int currentLogLevel = 8;

        [DllImport("kernel32.dll", EntryPoint = "GetTickCount", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint GetTickCount();

        public static void Log(LogLevel logLevel, string msg)
        {
            if ((int)logLevel >= currentLogLevel)
            {
                string dateFormatStr = "yyyy-MM-dd HH:mm:ss.fff";
                string time = DateTime.Now.ToString(dateFormatStr, DateTimeFormatInfo.InvariantInfo);

                try
                {
                    lock (logLock) // lock (monitor) for inter-thread protection
                    {
                        try
                        {
                            // The file is opened in Append mode for each message and closed right
                            // after, so no handle stays open between calls. FileShare.ReadWrite
                            // lets other readers and writers open it meanwhile.
                            logFileStream = new FileStream(GetGoodFilePath(), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        }
                        catch (Exception)
                        {
                            // When the open fails, the index advances once and the open is
                            // retried. A second failure reaches the outer catch, and the message
                            // is dropped.
                            NextLogFileNum();
                            logFileStream = new FileStream(GetGoodFilePath(), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        }
                        StreamWriter sw = new StreamWriter(logFileStream);
                        // Line layout is timestamp, space, managed thread id as eight lowercase
                        // hex digits, colon, message; thread 12 gives "2024-01-01 10:00:00.000
                        // 0000000c: text".
                        sw.WriteLine(
                            time + String.Format(" {0:x8}", Thread.CurrentThread.ManagedThreadId) + ": " + msg);
                        sw.Close();
                        logFileStream.Close();
                    }
                }
                catch (Exception) { }
            }
        }

        // Here's where all the old files get cleaned up.
        static Logger()
        {
            DateTime lastAccessTime;
            DateTime nullTime = DateTime.MinValue;

            // load the remaining fields.
            // The log file name should all have the same number of digits at the end:
            // example: LOGFILEBASENAME0.txt, LOGFILEBASENAME1.txt, etc.

            formatStringPlaceholder = String.Empty;
            string questionMarks = String.Empty;
            // Builds one "0" per digit; GetFilePath uses it as the number format for the suffix.
            for( int i = 0; i < NUM_LOGFILE_DIGITS; ++i)
            {
                formatStringPlaceholder += "0";
                questionMarks += "?";
            }

            String logFileNameTemplate = LOGFILE_BASENAME + questionMarks + "." + LOGFILEEXT;
            logDirPath = ApplicationHelper.UserDataPath + Path.DirectorySeparatorChar + LOGDIR;

            // kludgy but gets the log file name started correctly
            logFileNum = 0;

            // make sure dir exists
            if (!Directory.Exists(logDirPath))
            {
                Directory.CreateDirectory(logDirPath);
                // A freshly created folder has no old logs, so trimming and the index scan are
                // skipped and the index stays 0.
                return;
            }

            // make sure there's no more than MAX_NUM_LOGFILES.
            CleanupOldLogs(MAX_NUM_LOGFILES);

            // set the current index based on the newest log file found.
            DateTime maxTime = nullTime;

            // With one digit this is "log" plus the digit, four characters long. Only files whose
            // base name has that same length are parsed below.
            string currentLogFileName = Path.GetFileNameWithoutExtension(GetFilePath());
            // Iterate through all the log files and find the "newest" while verifying filename
            DirectoryInfo dirInfo = new DirectoryInfo(logDirPath);
            FileInfo[] files = dirInfo.GetFiles();

            foreach (FileInfo file in files)
            {
                try
                {
                    lastAccessTime = file.LastAccessTime;
                    // A file is considered only when it was accessed later than every file
                    // accepted so far, and among those the largest suffix wins. A suffix that
                    // fails to parse throws, and that file is skipped without moving maxTime.
                    if (lastAccessTime.CompareTo(maxTime) > 0)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(file.Name);
                        if (fileName.Length != currentLogFileName.Length)
                        {
                            continue;
                        }
                        // This local shadows the static field, which is why the field is written
                        // as Logger.logFileNum below.
                        string logFileNum = fileName.Substring(LOGFILE_BASENAME.Length);
                        int newFileIndex = int.Parse(logFileNum);
                        if (newFileIndex > Logger.logFileNum)
                        {
                            Logger.logFileNum = newFileIndex;
                        }

                        maxTime = lastAccessTime;
                    }
                }
                catch (Exception) { }
            }
        }

        public static String GetGoodFilePath()
        {
            String logFilePath = GetFilePath();
            if (File.Exists(logFilePath))
            {
                FileInfo logInfo = new FileInfo(logFilePath);
                // Example: log3.txt at 1,048,576 bytes switches the path to log4.txt and trims the
                // folder to four files, so creating log4.txt makes five.
                if (logInfo.Length >= MAXSIZE_IN_BYTES)
                {
                    NextLogFileNum();
                    logFilePath = GetFilePath();
                    CleanupOldLogs(MAX_NUM_LOGFILES - 1);
                }
            }
            return logFilePath;
        }

        private static void NextLogFileNum()
        {
            // Example: index 9 gives (9 + 1) % 10 = 0, so log0.txt comes next and is appended to
            // if it still exists.
            logFileNum = (logFileNum + 1) % (int)Math.Pow(10, NUM_LOGFILE_DIGITS);
        }

        private static String GetFilePath()
        {
            String logFilePath = logDirPath +
                                 Path.DirectorySeparatorChar +
                                 LOGFILE_BASENAME +
                                 String.Format("{0:" + formatStringPlaceholder + "}", logFileNum) +
                                 "." +
                                 LOGFILEEXT;

            return logFilePath;
        }


        private static void CleanupOldLogs(int maxNumFiles)
        {
            String logFilePath = GetFilePath();
            DateTime oldestDate;
            DirectoryInfo dirInfo = new DirectoryInfo(logDirPath);
            FileInfo[] files = dirInfo.GetFiles();
            // Counts every file in the folder, not only log files. Each pass deletes the file with
            // the earliest creation time and lists the folder again, until the count is at most
            // maxNumFiles; six files with a limit of 5 lose one.
            while (files.Length > maxNumFiles)
            {
                //remove the oldest log file
                oldestDate = DateTime.MaxValue;
                FileInfo oldestFile = null;
                foreach (FileInfo file in files)
                {
                   if (file.CreationTime.CompareTo(oldestDate) < 0)
                   {
                       oldestDate = file.CreationTime;
                       oldestFile = file;
                   }
                }
                File.Delete(oldestFile.FullName);
                files = dirInfo.GetFiles();
            }
        }
    }
}
