using System;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Converts a power level between its XML form (the whole-number level that the fill file
    /// and the radio's status use) and the text shown on screen.
    /// </summary>
    public static class PowerLevelStringConverter
    {
        /// <summary>
        /// A whole-number level is shown as that number; anything else shows as empty text.
        /// </summary>
        public static string XmlToDisplay(string xmlPowerLevel)
        {
            int level;
            if (int.TryParse(xmlPowerLevel, out level))
            {
                return level.ToString();
            }
            return string.Empty;
        }
    }
}
