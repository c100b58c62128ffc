using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Ethernet settings with the address and mask as 32-bit values.
    /// </summary>
    public interface IEthernet
    {
        bool Enabled { get; }
        bool ShareRoutes { get; }
        int SharedMetric { get; }
        UInt32 IPAddress { get; }
        UInt32 Mask { get; }
    }

    //This interface is a bit sloppy, but it adds a little more information for use during import / export
    public interface IEthernet2 : IEthernetConfiguration
    {
        bool Enabled { get; }
        bool ShareRoutes { get; }
        int SharedMetric { get; }
        /// <summary>
        /// Gateway kept for import and export.
        /// </summary>
        IIPAddress IPGateway { get; set; } //This must be there for import / export, but it is really only used with CWR
    }

    public interface IEthernet3 : IEthernet2 {
        int AddressTypeAsInt { get; set; }
    }

    public interface IEthernet4 : IEthernet3 {
        /// <summary>
        /// Tells whether the LAN gateway is used.
        /// </summary>
        bool UseLANGateway { get; }
    }
}
