/*
 * Static helpers tied to thread cultures. SetupThread assigns a thread's formatting culture and,
 * optionally, its UI culture. The separator and sign properties read the calling thread's current
 * culture at each access, and ToString formats common value types with a given culture, en-US by
 * default. Instances cannot be made, since the private constructor throws.
 */
using System;

namespace TorteMex.PPS.Utility
{
    using System.Globalization;
    using System.Threading;

    public class CultureHelper
    {
        #region Members

        #region Constructor

        /// <summary>
        /// Throwing from the private constructor stops instantiation through reflection as well.
        /// </summary>
        private CultureHelper()
        {
            throw new NotSupportedException();
        }

        #endregion Constructor

        #region Setup

        /// <summary>
        /// Setup a Thread with the en-US culture
        /// </summary>
        /// <param name="thread">Thread to setup</param>
        public static void SetupThread(Thread thread)
        {
            // The UI culture is left as it was, because null is passed for it.
            SetupThread(thread, Cultures.EnglishUS, null);
        }

        /// <summary>
        /// Setup a Thread with the specified CultureInfo's
        /// </summary>
        /// <param name="thread">Thread to setup</param>
        /// <param name="threadCulture">CultureInfo to set to CurrentCulture</param>
        /// <param name="uiCulture">CultureInfo to set to CurrentUICulture</param>
        public static void SetupThread(
            Thread thread, 
            CultureInfo threadCulture,
            CultureInfo uiCulture)
        {
            // A missing thread or formatting culture throws before anything is assigned, so the
            // thread is never left half set up.
            if (thread == null)
            {
                throw new NullReferenceException("thread");
            }
            if (threadCulture == null)
            {
                throw new NullReferenceException("cultureInfo");
            }

            thread.CurrentCulture = threadCulture;
            // A null UI culture keeps the thread's current UI culture.
            if (uiCulture != null)
            {
                thread.CurrentUICulture = uiCulture;
            }
        }

        #endregion Setup

        #region Current Culture Settings

        #region DecimalSeparator

        public static String DecimalSeparator
        {
            get
            {
                // This is read on each call from the calling thread, so TextBoxEx validation
                // follows that thread's culture; under de-DE, for example, the separator is ",".
                return Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }
        }

        #endregion DecimalSeparator

        #region NegativeSign

        public static String NegativeSign
        {
            get
            {
                return Thread.CurrentThread.CurrentCulture.NumberFormat.NegativeSign;
            }
        }

        #endregion NegativeSign

        #region PositiveSign

        public static String PositiveSign
        {
            get
            {
                return Thread.CurrentThread.CurrentCulture.NumberFormat.PositiveSign;
            }
        }

        #endregion PositiveSign

        #endregion Current Culture Settings

        #region Culture Creation

        public struct Cultures
        {
            #region EnglishUS

            public static CultureInfo EnglishUS
            {
                get
                {
                    // Each access returns a new instance built with useUserOverride false, so the
                    // user's regional customizations are ignored and en-US formatting stays fixed.
                    return new CultureInfo("en-US", false);
                }
            }

            #endregion EnglishUS
        }

        #endregion Culture Creation

        #region ToString

        public static String ToString(Object obj)
        {
            // Uses en-US regardless of the thread culture, so 1.5 becomes "1.5" even where the
            // thread culture would write "1,5".
            return ToString(obj, Cultures.EnglishUS);
        }

        public static String ToString(Object obj, CultureInfo culture)
        {
            String result = String.Empty;

            // Null gives String.Empty and strings are returned unchanged. The listed numeric types
            // and DateTime use the culture, and any other object falls back to its parameterless
            // ToString.
            if (obj != null)
            {
                if(obj is String)
                {
                    result = (String)obj;
                }
                else if (obj is Int16)
                {
                    result = ((Int16)obj).ToString(culture);
                }
                else if(obj is UInt16)
                {
                    result = ((UInt16)obj).ToString(culture);
                }
                else if (obj is Int32)
                {
                    result = ((Int32)obj).ToString(culture);
                }
                else if (obj is UInt32)
                {
                    result = ((UInt32)obj).ToString(culture);
                }
                else if (obj is Int64)
                {
                    result = ((Int64)obj).ToString(culture);
                }
                else if (obj is UInt64)
                {
                    result = ((UInt64)obj).ToString(culture);
                }
                else if (obj is Single)
                {
                    result = ((Single)obj).ToString(culture);
                }
                else if (obj is Double)
                {
                    result = ((Double)obj).ToString(culture);
                }
                else if (obj is Decimal)
                {
                    result = ((Decimal)obj).ToString(culture);
                }
                else if (obj is DateTime)
                {
                    result = ((DateTime)obj).ToString(culture);
                }
                else
                {
                    result = obj.ToString();
                }
            }

            return result;
        }

        #endregion ToString
        #endregion Members
    }
}
