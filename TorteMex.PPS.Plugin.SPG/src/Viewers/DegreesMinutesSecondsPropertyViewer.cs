/*
 * Draws a degrees-minutes-seconds value in a grid row outside editing, at the same X offsets as
 * InPlaceDegreesMinutesSecondsControl so the drawn value lines up with the editor. OnDraw uses
 * DisplayString when it is set. Otherwise, for a multiple selection, it builds a string from every
 * target's value with differing parts left blank. CreateDisplay then splits either string at the
 * three symbols and draws each part with its symbol, reformatting seconds with SecondsPrecision.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
    public class DegreesMinutesSecondsPropertyViewer : PropertyViewer
    {
        /// <summary>
        /// Values of the Win32 DrawText format flags with the same names, combined for the
        /// Win32Calls.DrawText calls below.
        /// </summary>
        private const int DT_LEFT = 0x0;
        private const int DT_CENTER = 0x1;
        private const int DT_VCENTER = 0x4;
        private const int DT_SINGLELINE = 0x20;
        private const int DT_NOPREFIX = 0x800;

        /// <summary>
        /// Numbers sit one pixel below the row top, and each symbol starts three pixels right of
        /// its number's rectangle, in a ten-pixel-wide cell.
        /// </summary>
        private const int ValueRectYOffset = 1;
        private const int LabelSpacing = 3;
        private const int LabelWidth = 10;

        public DegreesMinutesSecondsPropertyViewer()
        {
            SecondsPrecision = -1; // negative 1 for max precision
        }

        /// <summary>
        /// Number of decimals shown for seconds; 2 gives the format "0.00", so 15.5 is drawn as
        /// 15.50.
        /// </summary>
        public int SecondsPrecision
        {
            get;
            set;
        }

        public override void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
        {
            // A non-empty DisplayString wins even when multipleTexts is set; with an empty string
            // and a single value, nothing is drawn.
            if (String.IsNullOrEmpty(DisplayString) == false)
            {
                CreateDisplay(graphics, valueRect, textColor, DisplayString);
                return;
            }

            if (multipleTexts == true)
            {
                // store values
                List<int> degreesList = new List<int>();
                List<int> minutesList = new List<int>();
                List<double> secondsList = new List<double>();

                int degrees;
                int minutes;
                double seconds;

                for (int idx = 0; idx < ((Array)Value.TargetInstances).Length; idx++)
                {
                    // get the property value for each element in the array
                    double propertyValue = (double)Value.GetValue(idx);

                    // separate
                    DegreesMinutesSecondsConverter.DDtoDMS(propertyValue, out degrees, out minutes, out seconds);

                    // add into respective list
                    degreesList.Add(degrees);
                    minutesList.Add(minutes);
                    secondsList.Add(seconds);
                }

                // determine if values are same for degrees
                int d = degreesList[0];
                bool sameDegrees = degreesList.All(deg => deg == d);

                // determine if value are same for minutes
                int m = minutesList[0];
                bool sameMinutes = minutesList.All(min => min == m);

                // determine if values are same for seconds
                double s = secondsList[0];
                bool sameSeconds = secondsList.All(sec => sec == s);

                // if same, show that value; otherwise, show blank
                // seconds are formatted with the configured precision
                string str =
                    String.Format("{0}° {1}' {2}\"", sameDegrees ? degreesList[0].ToString() : String.Empty, sameMinutes ? minutesList[0].ToString() : String.Empty, sameSeconds ? secondsList[0].ToString("0" + (SecondsPrecision == -1 ? String.Empty : "." + new String('0', SecondsPrecision))) : String.Empty);
                CreateDisplay(graphics, valueRect, textColor, str);
            }
        }

        /// <summary>
        /// Splitting at °, ' and " must yield at least three pieces, so the string needs all three
        /// symbols. For example, 12° 30' 15.5" gives "12", "30", "15.5" and a trailing empty piece.
        /// Seconds that parse as a number are reformatted; a blank stays blank.
        /// </summary>
        private void CreateDisplay(Graphics graphics, Rectangle valueRect, Color textColor, string displayString)
        {
            string[] split = displayString.Split(new char[] { (char)0xB0, (char)0x27, (char)0x22 }); // this is using the degree, single and double quotes

            string degrees = split[0].Trim();
            string minutes = split[1].Trim();
            string seconds = split[2].Trim();
            double secondsDbl;
            if (Double.TryParse(seconds, out secondsDbl) == true)
            {
                seconds = secondsDbl.ToString("0" + (SecondsPrecision == -1 ? String.Empty : "." + new String('0', SecondsPrecision)));
            }
            
            // draw degrees (centered for numbers)
            Rectangle degreeRect = new Rectangle(valueRect.Left + InPlaceDegreesMinutesSecondsControl.DegreesX - 1, valueRect.Top + ValueRectYOffset, InPlaceDegreesMinutesSecondsControl.DegreesWidth, valueRect.Height);
            Win32Calls.DrawText(graphics, degrees, ref degreeRect, Value.Font, textColor, DT_NOPREFIX | DT_SINGLELINE | DT_VCENTER | DT_CENTER);

            // draw degrees label (left-aligned for label)
            Rectangle degreeLabelRect = new Rectangle(degreeRect.Right + LabelSpacing, valueRect.Top + ValueRectYOffset, LabelWidth, valueRect.Height);
            Win32Calls.DrawText(graphics, "°", ref degreeLabelRect, Value.Font, textColor, DT_NOPREFIX | DT_SINGLELINE | DT_VCENTER | DT_LEFT);

            // draw minutes (centered for numbers)
            Rectangle minuteRect = new Rectangle(valueRect.Left + InPlaceDegreesMinutesSecondsControl.MinutesX - 1, valueRect.Top + ValueRectYOffset, InPlaceDegreesMinutesSecondsControl.MinutesWidth, valueRect.Height);
            Win32Calls.DrawText(graphics, minutes, ref minuteRect, Value.Font, textColor, DT_NOPREFIX | DT_SINGLELINE | DT_VCENTER | DT_CENTER);

            // draw minutes label (left-aligned for label)
            Rectangle minutesLabelRect = new Rectangle(minuteRect.Right + LabelSpacing, valueRect.Top + ValueRectYOffset, LabelWidth, valueRect.Height);
            Win32Calls.DrawText(graphics, "'", ref minutesLabelRect, Value.Font, textColor, DT_NOPREFIX | DT_SINGLELINE | DT_VCENTER | DT_LEFT);

            // draw seconds (centered for numbers)
            Rectangle secondRect = new Rectangle(valueRect.Left + InPlaceDegreesMinutesSecondsControl.SecondsX - 2, valueRect.Top + ValueRectYOffset, InPlaceDegreesMinutesSecondsControl.SecondsWidth, valueRect.Height);
            Win32Calls.DrawText(graphics, seconds, ref secondRect, Value.Font, textColor, DT_NOPREFIX | DT_SINGLELINE | DT_VCENTER | DT_CENTER);

            // draw seconds label (left-aligned for label)
            Rectangle secondLabelRect = new Rectangle(secondRect.Right + LabelSpacing, valueRect.Top + ValueRectYOffset, LabelWidth, valueRect.Height);
            Win32Calls.DrawText(graphics, "\"", ref secondLabelRect, Value.Font, textColor, DT_NOPREFIX | DT_SINGLELINE | DT_VCENTER | DT_LEFT);
        }

        public override Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point)
        {
            return new Rectangle(valueRect.Left + InPlaceIPAddressControl.LeftMargin, valueRect.Top, InPlaceIPAddressControl.OctetWidth * 4 + InPlaceIPAddressControl.Spacing * 3, valueRect.Height);
        }

        /// <summary>
        /// The whole DisplayString is the tooltip for every line, measured with the property's
        /// font.
        /// </summary>
        public override string GetTooltipString(int line)
        {
            return DisplayString;
        }

        public override Size GetTooltipStringSize(Graphics graphics, Rectangle valueRect, Point point, int line)
        {
            return Win32Calls.GetTextExtent(graphics, GetTooltipString(0), Value.Font);
        }
    }
}
