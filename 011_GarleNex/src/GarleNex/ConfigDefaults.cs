namespace GarleNex
{
    /// <summary>
    /// The values used for the settings of ConfigKeys while the application config holds none.
    /// Colours are ARGB integers, zoom levels are indices into SOLBENIADisplayCtrl.ZoomLevels.
    /// </summary>
    class ConfigDefaults
    {
        public const string DEFAULT_SA_APP_NAME = SOLBENIAPlugIn.SOLBENIA_APP_IDENTIFIER;
        public const int DEFAULT_ZOOM_LEVEL = 5;
        public const int MIN_ZOOM_LEVEL = 0;
        public const int MAX_ZOOM_LEVEL = 10;
        public const int SOLBENIA_RING_COLOR = unchecked((int)0xFF808080);           // gray
        public const int SOLBENIA_DISTANCE_TEXT_COLOR = unchecked((int)0xFF000080);  // navy
        public const int SOLBENIA_DOT_TEXT_COLOR = unchecked((int)0xFF000000);       // black
        public const int SOLBENIA_CURRENT_DOT_COLOR = unchecked((int)0xFF0000FF);    // blue
        public const int SOLBENIA_AGING_DOT_COLOR = unchecked((int)0xFFFFA500);      // orange
        public const int SOLBENIA_OUT_DATED_DOT_COLOR = unchecked((int)0xFFA9A9A9);  // dark gray
        /// <summary>
        /// A dot is current for this many seconds after it was received, then aging, and outdated
        /// after OUT_DATED_DOT_SECONDS.
        /// </summary>
        public const int AGING_DOT_SECONDS = 60;
        public const int OUT_DATED_DOT_SECONDS = 300;
    }
}
