/*
 * Attribute holding one settable flag that says whether a target is visible in the display; the
 * parameterless constructor leaves it false, and GetInstance builds an instance from a given
 * value.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class DisplayVisibleAttribute : Attribute, IDisplayVisibleAttribute 
    {
        private bool displayVisible;
        public DisplayVisibleAttribute()
        {

        }
        public DisplayVisibleAttribute(bool displayVisible)
        {
            // The this qualifier is needed because the parameter has the same name as the field.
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
                displayVisible = value;
            }
        }

        public static DisplayVisibleAttribute GetInstance(bool displayVisible)
        {
            return new DisplayVisibleAttribute(displayVisible);
        }

    }
}
