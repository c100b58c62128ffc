using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Details the needed properties and methods for an advanced position reporting type and sending plugin.
    /// </summary>
    public interface IAdvancedPositionReportingGenerator
    {
        /// <summary>
        /// Gets or sets the AdvancedPositionReporting enabled property.
        /// </summary>
        bool ReportingEnabled { get; set; }

        /// <summary>
        /// Checks whether the report on transmit feature is enabled.
        /// </summary>
        /// <returns>True if enabled, otherwise false</returns>
        [Obsolete("Use the ReportingMethod property value to check reporting method.", true)]
        bool IsReportOnTransmitEnabled();

        /// <summary>
        /// Gets or sets the advanced position reporting type as an integer.
        /// </summary>
        int ReportingMethodAsInt { get; set; }

        /// <summary>
        /// Gets or sets the  time interval.
        /// </summary>
        int TimeInterval { get; set; }
    }
}
