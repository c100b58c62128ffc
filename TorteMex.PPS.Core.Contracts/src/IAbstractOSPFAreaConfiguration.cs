using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes access to OSPF configuration of one area.
    /// </summary>
    public interface IAbstractOSPFAreaConfiguration
    {
        /// <summary>
        /// Tests if the specified station can use this area.
        /// </summary>
        /// <param name="station">the IStation to test</param>
        /// <returns>true if the area is accessible to the specified station, false if not.</returns>
        bool IsAccessible(TorteMex.PPS.CPA.Contracts.IStation station);

        /// <summary>
        /// Gets the IIPAddress of the area.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        IIPAddress AreaAddress { get; }
        /// <summary>
        /// Gets the area type of the area as an integer.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int AreaTypeAsInt { get; }

        /// <summary>
        /// Gets the name of the area.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        string Name { get; }

        /// <summary>
        /// Gets a flag telling whether StubSumLsa is enabled for this area.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        bool SummaryLSAs { get; }
    }
}
