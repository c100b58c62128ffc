using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Adds typed access to the channels as IRadioChannel2.
    /// </summary>
    public interface IMultiChannelRadio2 : IMultiChannelRadio
    {
        /// <summary>
        /// Read-only list of IRadioChannel2 interface objects that the radio owns
        /// </summary>
        IEnumerable<IRadioChannel2> Channels2 { get; }
    }
}
