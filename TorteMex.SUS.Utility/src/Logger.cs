/*
 * Appends timestamped, thread-tagged lines to numbered text files in a Logs folder under the user
 * data path. When a file reaches 1 MB it moves on to the next number and deletes the oldest files
 * to keep the folder small. The static constructor prepares the folder and recovers the file
 * number last used. Log, GetGoodFilePath, NextLogFileNum and CleanupOldLogs share logFileNum,
 * which GetFilePath turns into the current file name. Writes are serialized by a lock, and all
 * logging errors are swallowed.
 */
using System;
using System.Runtime.InteropServices;
namespace TorteMex.SUS.Utility
{
	// a little static class that just appends its messages into file
    public static class Logger
    {
    	/// <summary>
    	/// Windows call returning the milliseconds since system start.
    	/// </summary>
    	[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    	public static extern UInt32 GetTickCount();
    	
    	#region Member Variables
        private static readonly string LogDir = "Logs";
    	private static readonly string LogFileBaseName = "log";
    	private static readonly string LogFileExt = "txt";
    	private static readonly long MaxLogFileSizeInBytes = 1048576; // 1MB
    	/// <summary>
    	/// Also sets the wraparound: with one digit, numbering runs from 0 to 9 and then returns to
    	/// 0.
    	/// </summary>
    	private static readonly int NumLogFileDigits = 1; // number of digits used in numbering log files ie. 1 allows log0.txt - log9.txt
    	/// <summary>
    	/// Counts every file in the folder, not just log files.
    	/// </summary>
    	private static readonly int MaxNumLogFiles = 5; // The maximum number of log files that will be in the log directory at any given time.
    	
    	private static object logLock = new object();
    	// ***************************************************
    	static Logger(){
    		DateTime latestWriteTime,
    		         latestTime = DateTime.MinValue;
    		 		
    		string fileNamePlaceHolders = string.Empty;
    		// One 0 per digit, giving the number format used by GetFilePath.
    		formatStringPlaceholder = string.Empty;
    		for(int i = 0; i < NumLogFileDigits; i++)
    		{
    			formatStringPlaceholder += "0";
    			fileNamePlaceHolders += "?";
    		}
    		
    		string fileSearchString = LogFileBaseName + fileNamePlaceHolders + "." + LogFileExt;
    		
    		logDirPath = ApplicationHelper.UserDataPath + System.IO.Path.DirectorySeparatorChar + LogDir;
    		logFileNum = 0;
    		
    		// If the Logs directory doesn't exist create it.
    		if (!System.IO.Directory.Exists(logDirPath)) 
    			System.IO.Directory.CreateDirectory(logDirPath);
    		
    		// Otherwise, remove some of the old log files
    		else
    		{
    			// Trims the folder to five files, oldest creation time first, before the number is
    			// recovered.
    			CleanupOldLogs(MaxNumLogFiles);
    			
    			// set the logfilenum to be the one last used
    			string fileName = System.IO.Path.GetFileNameWithoutExtension(GetFilePath());
    			System.IO.DirectoryInfo logDir = new System.IO.DirectoryInfo(logDirPath);
				System.IO.FileInfo[] logFiles = logDir.GetFiles();
    			foreach(System.IO.FileInfo log in logFiles)
    			{
    				try
    				{
	    				// Files are taken in directory order and counted only if accessed later
	    				// than the last counted one; among those, the number only rises. Example:
	    				// log2 followed by a later-accessed log5 gives 5. Names of another length
	    				// are ignored, and unparsable numbers are skipped.
	    				latestWriteTime = log.LastAccessTime; 
	    				
	    				if (latestWriteTime.CompareTo(latestTime) > 0)
	    				{
		    				string fName = System.IO.Path.GetFileNameWithoutExtension(log.Name);
		    				
		    				if (fName.Length == fileName.Length)
		    				{
		    					string fileNum = fName.Substring(LogFileBaseName.Length);
		    					int intFileNum = int.Parse(fileNum);
		    					if (intFileNum > logFileNum) {
		    						logFileNum = intFileNum;
		    					}
		    					latestTime = latestWriteTime; // prevent setting several logs with same logfilenum
		    				}
	    				}
    				}
    				catch(Exception){;}
    	
    			}
    		}
    	}
    	
    	// ***************************************************
    	public static void Log(LogLevel logLevel, string msg)
        {
            // Only levels at or above currentLogLevel are written; by default that is Fatal.
            if ((int)logLevel >= currentLogLevel)
            {
            	string dateTimeFormatString = "yyyy-MM-dd HH:mm:ss.fff";
            	string timestamp = DateTime.Now.ToString(dateTimeFormatString, System.Globalization.DateTimeFormatInfo.InvariantInfo);
            	try
            	{
            		lock(logLock)
            		{
            			try
            			{
            				// A new stream is opened for each message in append mode, sharing read
            				// and write, and closed after the line is written.
            				logFileStream = new System.IO.FileStream(GetGoodFilePath(), System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            			}
            			catch (Exception)
            			{
            				// If the current file cannot be opened, moves to the next number and
            				// retries once; a second failure drops the message.
            				NextLogFileNum();
            				logFileStream = new System.IO.FileStream(GetGoodFilePath(), System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            			}
            			
			            System.IO.StreamWriter sw = new System.IO.StreamWriter(logFileStream);
			          	// The thread id is written as eight hex digits; for example, 10 becomes
			          	// 0000000a.
			          	sw.WriteLine(timestamp + String.Format(" {0:x8}", System.Threading.Thread.CurrentThread.ManagedThreadId) + ": " + msg);
			            sw.Close();
			            
			            logFileStream.Close();
            		}
            	}
            	catch(Exception){
            		
            	}
            }
        }
    	#endregion
    	
    	#region Private Methods
    	private static string GetGoodFilePath()
    	{
    		string filePath = GetFilePath();
    		if (System.IO.File.Exists(filePath))
    		{
    			System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
    			// At 1 MB or more, switches to the next number and trims to four files so the new
    			// file makes five. After wraparound the next file may already exist, and new lines
    			// are appended to it.
    			if(fi.Length >= MaxLogFileSizeInBytes){
    				NextLogFileNum();
    				filePath = GetFilePath();
    				CleanupOldLogs(MaxNumLogFiles - 1);
    			}
    		}
    		return filePath;
    	}
    	
    	
    	// **************************************************
    	private static void NextLogFileNum()
    	{
    		// With one digit, 9 becomes 0.
    		logFileNum = (logFileNum + 1) % (int)Math.Pow(10, NumLogFileDigits);
    	}
    	
    	private static string GetFilePath()
    	{
    		// Example: number 3 gives Logs/log3.txt under the user data path.
    		string filePath = logDirPath + System.IO.Path.DirectorySeparatorChar +
    		                  LogFileBaseName + 
    		                  string.Format( "{0:" + formatStringPlaceholder + "}", logFileNum ) +
    		                  "." + LogFileExt;
    		
    		return filePath;
    	}
    	
    	// **************************************************
    	private static void CleanupOldLogs(int maxNumFiles)
    	{
    		string filePath = GetFilePath();
    		
    		System.IO.DirectoryInfo logDir = new System.IO.DirectoryInfo(logDirPath);
			System.IO.FileInfo[] logFiles = logDir.GetFiles();
			
			
			// Repeatedly deletes the file with the earliest creation time and rereads the folder
			// until at most maxNumFiles remain. A failing delete throws to the caller; inside Log,
			// the outer catch absorbs it.
			while (logFiles.Length > maxNumFiles) 
			{
				DateTime minDate = DateTime.MaxValue;
				System.IO.FileInfo fileToDelete = null;
				foreach(System.IO.FileInfo log in logFiles)
    			{
    				if(log.CreationTime.CompareTo(minDate) < 0) 
    				{
    					minDate = log.CreationTime;
    					fileToDelete = log;
    				}
    			}
				
				System.IO.File.Delete(fileToDelete.FullName);
				logFiles = logDir.GetFiles();
			}
    	}
    	#endregion
    	
    	#region Member Variables
    	private static System.IO.FileStream logFileStream;
    	private static int logFileNum = 0;
    	private static string logDirPath;
    	private static string formatStringPlaceholder = string.Empty;		
        #endregion
    	
    	#region iVar -- public access
    	/// <summary>
    	/// Public and writable; each message's level is compared against it as an integer.
    	/// </summary>
    	public static int currentLogLevel = (int) LogLevel.Fatal;
    	#endregion
    } // class Logger
}
