using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// Attribute used for SPG rendering of properties
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReportableAttribute : Attribute , IReportableAttribute
    {
        /// <summary>
        /// private member display mode
        /// </summary>
        private DisplayMode m_displayMode;
        /// <summary>
        /// constructor
        /// </summary>
        public ReportableAttribute()
            : this(DisplayMode.Normal)
        {
        }

        /// <summary>
        /// paramterize constructor
        /// </summary>
        /// <param name="displayMode">display mode</param>
        public ReportableAttribute(DisplayMode displayMode)
        {
            // The parameterless constructor routes here with DisplayMode.Normal, so the mode is
            // always set and cannot change after construction.
            m_displayMode = displayMode;
        }

        /// <summary>
        /// The display mode
        /// </summary>
        public DisplayMode DisplayMode
        {
            get { return m_displayMode; }
        }
    }
}
