/*
 * Range-checks durations held as whole seconds for a property grid and builds the out-of-range
 * message in hours, minutes and seconds. Validate looks only at int values. When one falls outside
 * the inclusive bounds, it returns false with a ToolTipException whose message names both bounds
 * through GenerateValueRangeMessage and GetValueString. A separate static Parse turns an "h:m:s"
 * string into three ints.
 */
using System;
using System.Linq;
using System.Text;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
    public class HoursMinutesSecondsPropertyValidatorAttribute : PropertyValidatorAttribute
    {
        #region Members

        private int m_minimumValue;
        private int m_maximumValue;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Without arguments the bounds span the whole Int32 range, so every int passes.
        /// </summary>
        public HoursMinutesSecondsPropertyValidatorAttribute() 
            : this(int.MinValue, int.MaxValue)
        {
        }

        public HoursMinutesSecondsPropertyValidatorAttribute(
            int minimumValue, int maximumValue)
        {
            m_minimumValue = minimumValue;
            m_maximumValue = maximumValue;
        }

        #endregion Constructor

        #region Properties

        public int MaximumValue
        {
            get
            {
                return m_maximumValue;
            }
            set
            {
                m_maximumValue = value;
            }
        }

        public int MinimumValue
        {
            get
            {
                return m_minimumValue;
            }
            set
            {
                m_minimumValue = value;
            }
        }

        #endregion Properties

        #region Overriden methods

        public override bool Validate(
            object value,
            out Exception ex,
            params object[] args)
        {
            ex = null;
            // Values that are not boxed ints are not checked and validate as true.
            if (value is int)
            {
                int time = (int)value;

                if (time < m_minimumValue || time > m_maximumValue)
                {
                    ex = new ToolTipException(
                        SPGResource.OutOfRange,
                        GenerateValueRangeMessage(),
                        new ArgumentOutOfRangeException());
                }
            }

            return ex == null;
        }

        #endregion Overriden methods

        #region Parse/Format methods

        #region GetValueString

        private string GetValueString(int value) 
        {
            StringBuilder strTime = new StringBuilder();

            // Zero gets its own resource text, because every part below would be skipped and leave
            // the string empty.
            if (value == 0)
            {
                strTime.Append(SPGResource.ZeroSeconds);
            }
            else
            {
                // calculate the number of hours
                int hour = value / (60 * 60);

                // calculate the remainder from the hours and calculate the number of minutes
                int min = (value - (hour * 60 * 60)) / 60;

                // calculate the remaining seconds
                int sec = value - (hour * (60 * 60)) - (min * 60);

                // For example, 3725 gives hour 1, min (3725 - 3600) / 60 = 2 and sec 3725 - 3600 -
                // 120 = 5. Parts equal to zero are omitted, a plural suffix is added unless the
                // part is 1, and a Space resource separates the parts. Integer division truncates
                // toward zero, so -3725 yields -1, -2 and -5.
                if (hour != 0)
                {
                    strTime.Append(string.Format(
                        SPGResource.Hours,
                        hour,
                        hour == 1 ? string.Empty : SPGResource.s));
                }

                if (min != 0)
                {
                    if (strTime.Length > 0)
                    {
                        strTime.Append(SPGResource.Space);
                    }

                    strTime.Append(string.Format(
                        SPGResource.Minutes,
                        min,
                        min == 1 ? string.Empty : SPGResource.s));
                }

                if (sec != 0)
                {
                    if (strTime.Length > 0)
                    {
                        strTime.Append(SPGResource.Space);
                    }

                    strTime.Append(string.Format(
                        SPGResource.Seconds,
                        sec,
                        sec == 1 ? string.Empty : SPGResource.s));
                }
            }

            return strTime.ToString();
        }

        #endregion GetValueString

        #region GenerateValueRangeMessage

        /// <summary>
        /// With the default bounds, the message shows int.MinValue and int.MaxValue converted to
        /// hours, minutes and seconds.
        /// </summary>
        private string GenerateValueRangeMessage()
        {
            return string.Format(
                SPGResource.ValueBetweenTwo,
                GetValueString(m_minimumValue),
                GetValueString(m_maximumValue));
        }

        #endregion GenerateValueRangeMessage

        #region FormatValue

        protected virtual String FormatValue(int value)
        {
            return value.ToString();
        }

        #endregion FormatValue

        #region Parse

        /// <summary>
        /// Parse a colon-separated string into three ints
        /// </summary>
        /// <returns>Returns an array of three ints if the parse was successful, 
        /// otherwise it returns null</returns>
        public static Int32[] Parse(String s)
        {
            // Accepts exactly three colon-separated integers, with hours from 0 to 24 and minutes
            // and seconds from 0 to 59. "24:59:59" parses, while "1:60:00", "1:2" and null give
            // null. int.TryParse allows surrounding whitespace and a leading sign, so " 01:02:03"
            // also parses.
            int[] value = null;

            if (s != null)
            {
                String[] strs = s.Split(':');

                if (strs.Length == 3)
                {
                    int hours = 0;
                    int minutes = 0;
                    int seconds = 0;
                    if (int.TryParse(strs[0], out hours) && hours >= 0 && hours <= 24 &&
                        int.TryParse(strs[1], out minutes) && minutes >= 0 && minutes <= 59 &&
                        int.TryParse(strs[2], out seconds) && seconds >= 0 && seconds <= 59)
                    {
                        value = new int[] { hours, minutes, seconds };
                    }
                }
            }

            return value;
        }

        #endregion Parse

        #endregion Parse/Format methods
    }
}
