/*
 * Renders a Double property as text with a trailing degree sign. It uses default formatting while
 * Precision is -1 and fixed decimals otherwise, so precision 2 shows 12.5 as "12.50°"; a null
 * value shows an empty string.
 */
using System;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
    public class DecimalDegreesPropertyViewer : TextPropertyViewer
    {
        public DecimalDegreesPropertyViewer()
        {
            Precision = -1;
        }

        public int Precision { get; set; }

        protected override string GenerateDisplayString()
        {
            string result = null;

            object obj = base.Value.GetValue();

            if (obj != null)
            {
                Double value = (Double)obj;
                if (Precision == -1)
                    result = value.ToString();
                else
                    result = value.ToString("0." + new String('0', Precision));

                result += "°"; // UnitsExpert method GetWorkingValueUnitSuffix()
            }

            return result ?? String.Empty;
        }
    }
}
