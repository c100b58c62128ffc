/*
 * Attribute holding one display string, set by constructor or the DisplayValue setter; GetInstance
 * wraps the string constructor.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class DisplayValueAttribute : Attribute, IDisplayValueAttribute
    {
        private String m_displayValue;

        /// <summary>
        /// Leaves DisplayValue null until it is assigned; nothing here checks for null or empty
        /// strings.
        /// </summary>
        public DisplayValueAttribute()
        {
        }

        public DisplayValueAttribute( String displayValue )
        {
            m_displayValue = displayValue;
        }

        public String DisplayValue
        {
            get
            {
                return m_displayValue;
            }
            set
            {
                m_displayValue = value;
            }
        }

        public static DisplayValueAttribute GetInstance( String displayValue )
        {
            return new DisplayValueAttribute( displayValue );
        }   
    }
}
