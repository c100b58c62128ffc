using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the needed properties and methods to control the receipt of advanced position reporting reports.
    /// </summary>
    public interface IAdvancedPositionReportingRecipient
    {
        /// <summary>
        /// Gets or sets the local gateway IP address.
        /// </summary>
        [Obsolete("Property obsolete as of 4.0.0; LocalGatewayIP is no longer provisioned on receive-only stations.", true)]
        IIPAddress LocalGatewayIP { get; set; }
    }
}
