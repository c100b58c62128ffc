/*
 * Checks that a value's text parses as a double inside the inclusive range [min, max] and, when
 * multiple is positive, is a whole multiple of it. Validate returns the verdict and reports a
 * failure as an Exception carrying the message.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class RangeValidatorAttribute : Attribute, IPropertyValidatorAttribute, IRangeValidatorAttribute
    {
        private double m_min, m_max, m_multiple;
        private string m_propertyName; 

        public RangeValidatorAttribute(double min, double max, double multiple, string propertyName)
        {
            m_max = max;
            m_min = min;
            m_multiple = multiple;
            m_propertyName = propertyName;  
        }

        /// <summary>
        /// Builds a fresh attribute from the arguments; the current instance's values play no part.
        /// </summary>
        public RangeValidatorAttribute GetInstance(double min, double max, double multiple, string propertyName)
        {
            return new RangeValidatorAttribute(min, max, multiple, propertyName); 
        }

        public bool Validate(Object value, out Exception ex, params Object[] args)
        {
            string exceptionStr = string.Empty;
            bool valid = true; 
            try
            {
                 // Parsing uses the current culture, and a null value or unparsable text lands in
                 // the catch as "Non-numeric value."
                 double a = System.Convert.ToDouble(value.ToString());
                 if (a < m_min || a > m_max)
                 {
                     exceptionStr = "Value out of range (" + m_min + " - " + m_max + ").";
                     valid = false;  
                 }

                 // Both sides are scaled by 1000 before the remainder is taken: 7.5 with multiple
                 // 2.5 gives 7500 / 2500 = 3 and passes, while 7 gives 2.8 and fails. If both
                 // checks fail, this message replaces the range message.
                 if (m_multiple > 0 && a * 1000.0 / (m_multiple * 1000.0) % 1.0 != 0)
                 {
                     exceptionStr = "Value must be a multiple of " + m_multiple + ".";
                     valid = false;  
                 }
            }
            catch
            {
                valid = false;
                exceptionStr = "Non-numeric value."; 
            }
            ex = valid ? null : new Exception(exceptionStr);
            return valid;  
        }
    }
}
