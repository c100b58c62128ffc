/*
 * Extends IFPPACapableNetwork with a settable uncoded burst rate and a read-only array of burst
 * rate options.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IFPPACapablePTPNet : IFPPACapableNetwork
    {
        double UncodedBurstRate
        {
            get;
            set;
        }

        double[] BurstRateOptions
        {
            get;
        }
    }
}
