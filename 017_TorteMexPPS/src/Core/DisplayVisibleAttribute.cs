/*
 * Attribute carrying one visibility flag, set by constructor or the DisplayVisible property;
 * GetInstance creates one for a given bool.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class DisplayVisibleAttribute : Attribute, IDisplayVisibleAttribute
    {
        private bool displayVisible;
          
        /// <summary>
        /// Without an argument DisplayVisible is false, the bool default; the field shares the
        /// constructor parameter's name, hence the this. in that constructor.
        /// </summary>
        public DisplayVisibleAttribute()
        {
        }

        public DisplayVisibleAttribute( bool displayVisible )
        {
            this.displayVisible = displayVisible;
        }

        public bool DisplayVisible
        {
            get
            {
                return displayVisible;
            }
            set
            {
                this.displayVisible = value;
            }
        }

        public static DisplayVisibleAttribute GetInstance( bool displayVisible )
        {
            return new DisplayVisibleAttribute( displayVisible );
        }     
    }
}
