using System;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// Marks a class or property for reporting and carries a DisplayMode. The parameterless form
    /// uses DisplayMode.Default, and the mode is fixed at construction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class ReportableAttribute : Attribute, TorteMex.PPS.Core.Contracts.IReportableAttribute
    {
        private TorteMex.PPS.Core.Contracts.DisplayMode m_displayMode;
        
        /// <summary>
        /// Constructor with the default display mode set to Default
        /// </summary>      
        public ReportableAttribute() : this(TorteMex.PPS.Core.Contracts.DisplayMode.Default) {}

        /// <summary>
        /// Constructor for specifying the display mode
        /// </summary>
        /// <param name="displayMode"></param>
        public ReportableAttribute(TorteMex.PPS.Core.Contracts.DisplayMode displayMode)
        {
            this.m_displayMode = displayMode;
        }

        public TorteMex.PPS.Core.Contracts.DisplayMode DisplayMode
        {
            get
            {
                return m_displayMode;
            }
        }
    }
}
