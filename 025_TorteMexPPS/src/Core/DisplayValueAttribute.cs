/*
 * Attribute holding one settable display string for a target; the parameterless constructor leaves
 * it null, and GetInstance builds an instance from a given string.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class DisplayValueAttribute : Attribute, IDisplayValueAttribute 
    {
        private string m_displayValue;
        public DisplayValueAttribute()
        {
        }
        public DisplayValueAttribute(string displayValue)
        {
            m_displayValue = displayValue;
        }

        public string DisplayValue
        {
            get { return m_displayValue; }
            set { m_displayValue = value; }
        }

        public static DisplayValueAttribute GetInstance(string displayValue)
        {
            return new DisplayValueAttribute(displayValue);
        }
    }
}
