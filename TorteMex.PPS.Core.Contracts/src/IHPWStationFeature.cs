using System.Windows.Forms;

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HPWStationFeature Interface.  Validated 08/2012(f)
    /// </summary>
    public interface IHPWStationFeature : IWaveformStationFeature
    {
        /// <summary>
        /// Raised when the station's node number changes.
        /// </summary>
        event HPWAddressChangedEventHandler HPWAddressChanged;
      
        // HPW Address (aka Node number)
        int HPWAddress { get; }
    }
}
