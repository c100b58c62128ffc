/*
 * Attribute holding a single applicable flag, read and written through Applicable; GetInstance is
 * a factory that wraps the bool constructor.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class ApplicableAttribute : Attribute, IApplicableAttribute
    {
        private bool m_applicable;

        /// <summary>
        /// Leaves Applicable false, the bool default, until the setter is used.
        /// </summary>
        public ApplicableAttribute()
        {

        }

        public ApplicableAttribute( bool applicable )
        {
            m_applicable = applicable;
        }

        public bool Applicable
        {
            get
            {
                return m_applicable;
            }
            set
            {
                m_applicable = value;
            }
        }

        public static ApplicableAttribute GetInstance( bool applicable )
        {
            return new ApplicableAttribute( applicable );
        }       
    }
}
