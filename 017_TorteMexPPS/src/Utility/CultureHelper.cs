using System;
using System.Globalization;
using System.Threading;

namespace TorteMex.PPS.Utility
{
  /// <summary>
  /// Static helpers only. The private constructor throws, so no instance can be made.
  /// </summary>
  public class CultureHelper
  {
    private CultureHelper()
    {
      throw new NotSupportedException();
    }

    // SetupThread sets up the thread to use the proper culture for display of dates,
    // currencies, etc.  This should be used from user controls.  Supports an optional
    // UI culture.
    public static void SetupThread(Thread thread)
    {
      // Formats with en-US and leaves the UI culture as it is.
      CultureHelper.SetupThread(thread,CultureHelper.Cultures.EnglishUS,null);
    }

    public static void SetupThread(Thread thread, CultureInfo threadCulture,CultureInfo uiCulture)
    {
      if(thread == null)
      {
        throw new NullReferenceException("thread");
      }

      if(threadCulture == null)
      {
        throw new NullReferenceException("cultureInfo");
      }

      thread.CurrentCulture = threadCulture;
      if(uiCulture!=null)
      {
        thread.CurrentUICulture = uiCulture;
      }
    }

    // DecimalSeparator returns the proper Decimal separator for the current
    // culture.
    public static string DecimalSeparator
    {
      // Reads the calling thread's culture, so the result follows whatever SetupThread set on that
      // thread.
      get
      {
        return Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      }
    }

    // NegativeSign returns the proper negative sign for the current culture.
    public static string NegativeSign
    {
      get
      {
        return Thread.CurrentThread.CurrentCulture.NumberFormat.NegativeSign;
      }
    }

    // PositiveSign returns the proper positive sign for the current culture.
    public static string PositiveSign
    {
      get
      {
        return Thread.CurrentThread.CurrentCulture.NumberFormat.PositiveSign;
      }
    }

    // ToString returns a string version of the object.  It's basically a wrapper
    // for the x.ToString(culture) methods, with the null check added.
    public static string ToString(object obj)
    {
      // Uses en-US rather than the thread culture, so the output does not depend on the machine's
      // settings.
      return CultureHelper.ToString(obj,CultureHelper.Cultures.EnglishUS);
    }

    /// <summary>
    /// Null gives an empty string, and strings pass through unchanged. Types not listed here, such
    /// as byte or bool, use their own ToString and ignore the culture argument.
    /// </summary>
    public static string ToString(object obj, CultureInfo culture)
    {
      string objString = string.Empty;
      if(obj!=null)
      {
        if(obj is string)
        {
          objString = (string)obj;
        }
        else if(obj is short)
        {
          objString = ((short)obj).ToString(culture);
        }
        else if(obj is ushort)
        {
          objString = ((ushort)obj).ToString(culture);
        }
        else if(obj is int)
        {
          objString = ((int)obj).ToString(culture);
        }
        else if(obj is uint)
        {
          objString = ((uint)obj).ToString(culture);
        }
        else if(obj is long)
        {
          objString = ((long)obj).ToString(culture);
        }
        else if(obj is ulong)
        {
          objString = ((ulong)obj).ToString(culture);
        }
        else if(obj is float)
        {
          objString = ((float)obj).ToString(culture);
        }
        else if(obj is double)
        {
          objString = ((double)obj).ToString(culture);
        }
        else if(obj is decimal)
        {
          objString = ((decimal)obj).ToString(culture);
        }
        else if(obj is DateTime)
        {
          objString = ((DateTime)obj).ToString(culture);
        }
        else
        {
          objString = obj.ToString();
        }
      }
      return (objString);
    }

    // This structure exposes the Cultures this class employs for easy access
    // by the rest of the application.
    public struct Cultures
    {
      /// <summary>
      /// Returns a new instance on every access, built without user overrides from the regional
      /// settings.
      /// </summary>
      public static System.Globalization.CultureInfo EnglishUS { get { return new System.Globalization.CultureInfo("en-US", false); } }
    }

  }
}
