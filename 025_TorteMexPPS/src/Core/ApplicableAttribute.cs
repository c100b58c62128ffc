/*
 * Attribute that carries one settable flag marking a target as applicable or not, with a static
 * factory that builds an instance from a given flag value.
 */
using System;
using System.Security.Permissions;
using TorteMex.PPS.Core.Contracts;
namespace TorteMex.PPS.Core
{
    public class ApplicableAttribute : Attribute, IApplicableAttribute 
    {
        
        private bool m_applicable;
        /// <summary>
        /// Leaves the flag at its default of false.
        /// </summary>
        public ApplicableAttribute()
        {
        }
        public ApplicableAttribute(bool applicable)
        {
            m_applicable = applicable;
        }

        
        public bool Applicable
        {
            get { return m_applicable; }
            set { m_applicable = value; }
        }
        
        public static ApplicableAttribute GetInstance(bool applicable)
        {
            return new ApplicableAttribute(applicable);
        }
        
    }

}
