/*
 * A named participant that holds or releases a scan list CSS position through a settable flag.
 */
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IScanListCssPositionConsumer
    {
        string ScanListCssPositionConsumerName { get; }

        bool HasScanListCssPosition { get; set; }
    }
}
