using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// A station that owns more than one radio channel.
    /// </summary>
    public interface IMultiChannelRadio : IAbstractStation2
    {
		// Return a read-only list of channels
		IEnumerable<IRadioChannel> Channels { get; }
    }
}
