using System;
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This interface defines the minimum requirements for an object which consumes a protocol address from the pool.
    /// Users may wish to author their own components using the recommended interfaces found in this assembly which
    /// use protocol addresses, requiring them to implement this interface.
    /// </summary>
    public interface IProtocolAddressConsumer : IComparable<IProtocolAddressConsumer>
    {
        /// <summary>
        /// Gets the name of this protocol address consumer.  Does not need to be unique.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the protocol address that this consumer consumes from the protocol address pool.
        /// If you are implementing this interface and this value is not known in advanced,
        /// just return -1.
        /// </summary>
        int ProtocolAddress { get; }

        /// <summary>
        /// Gets the type of the protocol address consumer
        /// </summary>
        ProtocolAddressConsumerType Type { get; }
    }
}
