/*
 * Extends IAbstractWaveformManager2 with a settable subnet, subnet mask and default gateway, each
 * held as an IIPAddress.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HCLOSWaveform Interface.  Validated 08/2012(f)
    /// </summary>
    public interface IHCLOSWaveform : IAbstractWaveformManager2
    {        
        IIPAddress Subnet { get; set; }
        
        IIPAddress SubnetMask { get; set; }

        IIPAddress DefaultGateway { get; set; }

    }
}
