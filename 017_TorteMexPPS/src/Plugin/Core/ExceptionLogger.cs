/*
 * Turns an exception, with its inner and loader exceptions, into an indented text report and can
 * write that report to a timestamped log file in an Exceptions folder under the user application
 * data path. LogException builds the text with DumpException, passes it to SaveExceptionDetails,
 * and returns the same text so the caller can also show or trace it. The recursive dump writes
 * every level into one shared StringBuilder. The save step swallows all of its own failures.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
  public static class ExceptionLogger
  {
    public static string LogException(IPlatformServiceResolver services, Exception ex, string operationName)
    {
      string stringEx = DumpException(ex);

      SaveExceptionDetails(services, stringEx, operationName);

      return stringEx;
    }

    public static string DumpException(Exception ex)
    {
      StringBuilder sb = new StringBuilder(4096);

      DumpException(sb, ex, 0);

      return (sb.ToString());
    }

    private static void DumpException(StringBuilder sb, Exception ex, int level)
    {
      // Each nesting level adds four spaces, so an inner exception of an inner exception is
      // indented by eight.
      string pad = new string(' ', level * 4);

      sb.AppendLine(string.Format("{0}Type: {1}", pad, ex.GetType().FullName));
      sb.AppendLine(string.Format("{0}Message: {1}", pad, ex.Message ?? "Message not available"));
      sb.AppendLine(String.Format("{0}Source: {1}", pad, ex.Source ?? "Source not available"));
      sb.AppendLine(String.Format("{0}Stack Trace:", pad));
      if (ex.StackTrace == null)
      {
        sb.AppendLine(String.Format("{0}  Stack Trace not available.", pad));
      }
      else
      {
        // Splitting on '\n' alone leaves a trailing '\r' on Windows line ends; Trim removes it
        // along with the frame's leading spaces before the pad is applied.
        string[] lines = ex.StackTrace.Split(newLine);
        foreach (string line in lines)
        {
          sb.AppendLine(string.Format("{0}  {1}", pad, line.Trim()));
        }
      }

      if (ex.InnerException != null)
      {
        sb.AppendLine(String.Format("{0}Inner Exception:", pad));
        // The recursion follows the InnerException chain one level deeper per link and stops at
        // the first null.
        DumpException(sb, ex.InnerException, level + 1);
      }

      // ReflectionTypeLoadException keeps per-type load failures in LoaderExceptions rather than
      // InnerException, so each one is dumped as its own nested block.
      System.Reflection.ReflectionTypeLoadException rtle = ex as System.Reflection.ReflectionTypeLoadException;
      if (rtle != null)
      {
        int loaderExceptions = 0;

        if (rtle.LoaderExceptions != null)
        {
          loaderExceptions = rtle.LoaderExceptions.Length;
        }

        sb.AppendLine(String.Format("{0}Loader Exception Count: {1}:", pad, loaderExceptions));
        for (int i = 0; i < loaderExceptions; i++)
        {
          sb.AppendLine(String.Format("{0}Loader Exception[{1}]:", pad, i));
          DumpException(sb, rtle.LoaderExceptions[i], level + 1);
        }
      }
    }

    private static void SaveExceptionDetails(IPlatformServiceResolver services, string details, string operationName)
    {
      // Any failure in building the path, creating the folder or writing the file is caught and
      // dropped, so logging cannot replace the exception being reported with a new one.
      try
      {
        // Get location of exceptions output file
        DateTime now = DateTime.Now;

        string folderPath = Path.Combine(services.ApplicationInfoProvider.UserApplicationDataFolderPath, ExceptionLogsFolderName);
        if (!Directory.Exists(folderPath))
        {
          Directory.CreateDirectory(folderPath);
        }

        // Produces names shaped like Exception_YYYY.MM.DD_hh.mm.ss_operationName.log; two logs for
        // the same operation within one second share a name, and the later one overwrites the
        // earlier.
        string exceptionFilename = string.Format(ExceptionFilenameTemplate, now.Year, now.Month.ToString("00"), now.Day.ToString("00"),
                    now.Hour.ToString("00"), now.Minute.ToString("00"), now.Second.ToString("00"), operationName);
        string exceptionFilepath = Path.Combine(folderPath, exceptionFilename);
        using (StreamWriter sw = new StreamWriter(exceptionFilepath))
        {
          sw.Write(details);
        }
      }
      catch
      {
        // Don't cause more grief
      }
    }

    private static readonly char[] newLine = new char[] { '\n' };
    private const string ExceptionLogsFolderName = "Exceptions";
    private const string ExceptionFilenameTemplate = "Exception_{0}.{1}.{2}_{3}.{4}.{5}_{6}.log";
  }
}
