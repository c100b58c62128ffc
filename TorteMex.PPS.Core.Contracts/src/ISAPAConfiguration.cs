using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Defines an interface for an SAPA configuration
    /// </summary>
    public interface ISAPAConfiguration : IProtocolAddressConsumer2
    {
        /// <summary>
        /// Gets or sets the station key.
        /// </summary>
        IStation StationKey { get; set; }

        /// <summary>
        /// Gets or sets the call sign.
        /// </summary>
        string CallSign { get; set; }

        /// <summary>
        /// Gets or sets the default address.
        /// </summary>
        string DefaultAddress { get; set; }

        /// <summary>
        /// Gets the collection of ALE self addresses.
        /// </summary>
        IEnumerable<ISelfAddress> ALESelfAddresses { get; }

        /// <summary>
        /// Gets or sets the IP address for WMT5066 support.
        /// </summary>
        IIPAddress WMT5066Address { get; set; }

        /// <summary>
        /// Returns true if this configuration should
        /// auto-generate
        /// </summary>
        bool NeedsToGenerateData();

        /// <summary>
        /// Updates the configuration
        /// </summary>
        void UpdateConfiguration(ISAPAConfiguration config);

        /// <summary>
        /// Sets the self address at the given index.
        /// </summary>
        /// <param name="index">Index to set addres at.</param>
        /// <param name="address">Address to set.</param>
        /// <param name="net">Network associated with self address.</param>
        void SetALESelfAddress(int index, string address, INetwork net);
    }
}
