using System;
using System.Collections.Generic;
using System.Text;
using TorteMex.PPS.CPA.Contracts;
using System.IO;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Represents a class that can assist logging uninterupted out of context thread exceptions.
    /// </summary>
    public static class ExceptionLogger
    {
        /// <summary>
        /// Logs an exception in a log file.
        /// </summary>
        /// <param name="services">The service resolver for the application in which this exception occurred.</param>
        /// <param name="ex">The exception that has occurred.</param>
        /// <param name="operationName">The short name representing where the exception occurred.</param>
        /// <returns>The generated exception details.</returns>
        public static string LogException(IPlatformServiceResolver services, Exception ex, string operationName)
        {
            // The details are returned even if saving the log file fails.
            string details = DumpException(ex);
            SaveExceptionDetails(services, details, operationName);
            return details;
        }

        /// <summary>
        /// Dumps an exception to a string.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <returns>A string with the exception details.</returns>
        public static string DumpException(Exception ex)
        {
            // 4096 is only the starting capacity. The builder grows as needed.
            StringBuilder sb = new StringBuilder(4096);
            DumpException(sb, ex, 0);
            return sb.ToString();
        }

        /// <summary>
        /// Dumps an exception to a string builder.
        /// </summary>
        /// <param name="sb">The string builder to dump to.</param>
        /// <param name="ex">The exception to dump.</param>
        /// <param name="level">The level of recursion for indenting.</param>
        private static void DumpException(StringBuilder sb, Exception ex, int level)
        {
            // Create a padding for nested exceptions.
            string pad = new string(' ', level * 4);

            // Dump type.
            sb.AppendLine(string.Format("{0}Type: {1}", pad, ex.GetType().FullName));

            // Dump message.
            sb.AppendLine(string.Format("{0}Message: {1}", pad, ex.Message ?? "Message not available"));

            // Dump source and stack trace.
            sb.AppendLine(string.Format("{0}Source: {1}", pad, ex.Source ?? "Source not available"));
            sb.AppendLine(string.Format("{0}Stack Trace:", pad));
            if (ex.StackTrace == null)
            {
                sb.AppendLine(string.Format("{0}  Stack Trace not available.", pad));
            }
            else
            {
                // The trace is split on '\n', and Trim removes any trailing '\r' on each line.
                string[] stackTrace = ex.StackTrace.Split('\n');
                foreach (string line in stackTrace)
                {
                    sb.AppendLine(string.Format("{0}  {1}", pad, line.Trim()));
                }
            }

            // Dump the inner exception if present.
            if (ex.InnerException != null)
            {
                // Formatter.
                sb.AppendLine(string.Format("{0}Inner Exception:", pad));
                // Each nesting level indents by 4 spaces. For example, level 2 is padded with 8
                // spaces.
                DumpException(sb, ex.InnerException, level + 1);
            }

            // I'm adding reflection specific information for the more
            // complex scenarios since I cannot easily get this information
            // otherwise.  I suspect it would require some serious effort
            // to correctly reflect the underlying of a Microsoft exception
            // type.
            System.Reflection.ReflectionTypeLoadException rtle = ex as System.Reflection.ReflectionTypeLoadException;
            // Loader exceptions are listed after the inner exception, at one level deeper.
            if (rtle != null)
            {
                // Get the number of loader exceptions.
                int loaderExceptions = 0;
                if (rtle.LoaderExceptions != null)
                {
                    loaderExceptions = rtle.LoaderExceptions.Length;
                }

                // Show the loader exceptions
                sb.AppendLine(string.Format("{0}Loader Exception Count: {1}:", pad, loaderExceptions));
                for (int i = 0; i < loaderExceptions; i++)
                {
                    sb.AppendLine(string.Format("{0}Loader Exception[{1}]:", pad, i));
                    DumpException(sb, rtle.LoaderExceptions[i], level + 1);
                }
            }
        }

        /// <summary>
        /// Saves exception information in the standard format.
        /// </summary>
        /// <param name="services">The service resolver for the error.</param>
        /// <param name="details">The exception details.</param>
        /// <param name="operationName">The operation name that triggered the exception.</param>
        private static void SaveExceptionDetails(IPlatformServiceResolver services, string details, string operationName)
        {
            // Every failure here is swallowed, including a missing services object. Logging never
            // throws to the caller.
            try
            {
                // Get the current time.
                DateTime theTime = DateTime.Now;

                // Identify the log file name.
                //
                // Get the folder at which to store exceptions if it exists.
                string exceptionFolder = Path.Combine(services.ApplicationInfoProvider.UserApplicationDataFolderPath, "Exceptions");
                // The folder is named Exceptions and sits under the user application data path. It
                // is created on first use.
                if (!Directory.Exists(exceptionFolder))
                {
                    // Generate the folder.
                    Directory.CreateDirectory(exceptionFolder);
                }

                // Create the file name
                string logName = string.Format("Exception_{0}.{1}.{2}_{3}.{4}.{5}_{6}.log",
                    theTime.Year, theTime.Month.ToString("00"), theTime.Day.ToString("00"),
                    theTime.Hour.ToString("00"), theTime.Minute.ToString("00"), 
                    theTime.Second.ToString("00"), operationName);

                // Create the full path.
                string fullPath = Path.Combine(exceptionFolder, logName);

                // Write the log file.
                using (StreamWriter logWriter = new StreamWriter(fullPath))
                {
                    // operationName becomes part of the file name. Characters that are invalid in
                    // paths make the write fail silently.
                    logWriter.Write(details);
                }
            }

            // We need to be careful to swallow expected exceptions since this
            // logging facility is intended to fail gracefully upon error.
            catch
            {
            }
        }
    }
}
