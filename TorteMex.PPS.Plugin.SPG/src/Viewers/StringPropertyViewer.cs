using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
    /// <summary>
    /// StringPropertyViewer is intended to enable strings to be viewed in the property grids.
    /// </summary>
    public class StringPropertyViewer : TextPropertyViewer, IStringPropertyViewer
    {
        #region StringPropertyViewer specific methods
        /// <summary>
        /// Constructs a new instance of the SPG Property Look object -- the object that determines what is displayed and how in the grid.
        /// </summary>
        public StringPropertyViewer() : base()
        { }
        #endregion

        #region TextPropertyViewer Abstract Members
        /// <summary>
        /// Grabs and returns the actual object value that is displayed in the grid. This is returned within the value cell of the property grid.
        /// </summary>
        protected override string GenerateDisplayString()
        {
            string displayString = null;
            // Get specified String value and convert it to a string
            object v = base.Value.GetValue();

            if (v != null)
            {
                // The cast throws if the property value is not a string.
                displayString = (string)v;
            }

            //Return value string.
            return displayString != null ? displayString : string.Empty;
        }
        #endregion
    }
}
