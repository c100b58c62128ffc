/*
 * Attribute carrying one display-enabled flag, set by constructor or through the DisplayEnabled
 * property; GetInstance builds one for a given bool.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class DisplayEnabledAttribute : Attribute, IDisplayEnabledAttribute
    {
        private bool m_displayEnabled;

        /// <summary>
        /// Without an argument the flag is false, the default of bool.
        /// </summary>
        public DisplayEnabledAttribute()
        {

        }

        public DisplayEnabledAttribute( bool displayEnabled )
        {
            m_displayEnabled = displayEnabled;
        }

        public bool DisplayEnabled
        {
            get
            {
                return m_displayEnabled;
            }
            set
            {
                m_displayEnabled = value;
            }
        }

        public static DisplayEnabledAttribute GetInstance( bool displayEnabled )
        {
            return new DisplayEnabledAttribute( displayEnabled );
        }
    }
}
