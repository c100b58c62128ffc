using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes access to OSPF configuration associated with a network.
    /// </summary>
    public interface IAbstractOSPFInterfaceConfiguration
    {
        /// <summary>
        /// Gets the IPv4 address of the area to which the interface is associated.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        IIPAddress AreaAddress { get; }

        /// <summary>
        /// Gets the authentication type of the interface as an integer.
        /// 0 = none, 1 = simple, 2 = MD5
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int AuthenticationAsInt { get; }

        /// <summary>
        /// Gets the authentication key for the interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        string AuthenticationKey { get; }

        /// <summary>
        /// Gets the authentication key ID for the interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int AuthenticationKeyID { get; }

        /// <summary>
        /// Gets the dead interval (in seconds) for the interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int DeadInterval { get; }

        /// <summary>
        /// Gets a flag telling whether OSPF is enabled for this interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        bool Enable { get; }

        /// <summary>
        /// Gets the hello interval (in seconds) for the interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int HelloInterval { get; }

        /// <summary>
        /// Gets the metric of the interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int Metric { get; }


        /// <summary>
        /// Gets the retransmission interval (in seconds) for the interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int RetransmissionInterval { get; }

        /// <summary>
        /// Gets the router priority of the interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int RouterPriority { get; }

        /// <summary>
        /// Gets the transmission delay (in seconds) of the interface.
        /// </summary>
        [Obsolete("Property accessible through ConfigurationData table; only extended properties are guaranteed to remain.", true)]
        int TransmissionDelay { get; }
    }
}
