/*
 * Lets consumers register and unregister for a scan list CSS position. The provider exposes a
 * single consumer through a read-only property.
 */
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IScanListCssPositionProvider
    {
        IScanListCssPositionConsumer ScanListCssPositionConsumer { get; }

        void RegisterForScanListCssPosition( IScanListCssPositionConsumer consumer );

        void UnRegisterForScanListCssPosition( IScanListCssPositionConsumer consumer );
    }
}
