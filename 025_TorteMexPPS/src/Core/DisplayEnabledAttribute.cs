/*
 * Attribute holding one settable flag that says whether a target's display is enabled; the
 * parameterless constructor leaves it false, and GetInstance builds an instance from a given
 * value.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class DisplayEnabledAttribute : Attribute, IDisplayEnabledAttribute 
    {
        private bool m_displayEnabled;

        public DisplayEnabledAttribute()
	    {
	    }
        
        public DisplayEnabledAttribute(bool displayEnabled)
        {
            m_displayEnabled = displayEnabled;
        }

        public bool DisplayEnabled
        {
            get { return m_displayEnabled; }
            set { m_displayEnabled = value; }
        }

        public static DisplayEnabledAttribute GetInstance(bool displayEnabled)
        {
            return new DisplayEnabledAttribute(displayEnabled);
        }
    }
}
