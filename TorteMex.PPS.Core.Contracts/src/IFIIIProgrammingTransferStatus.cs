/*
 * Callbacks for the start and the end of a transfer, each given the programmable sender, its
 * status and the settings in use.
 */
#region Using Directives

using TorteMex.PPS.CPA.Contracts;

#endregion

namespace TorteMex.PPS.Core.Contracts
{
    public interface IFIIIProgrammingTransferStatus
    {
        void OnTransferStarted(IProgrammable sender, IProgrammingStatus status, IFIIIProgrammingSettings settings);

        void OnTransferComplete(IProgrammable sender, IProgrammingStatus status, IFIIIProgrammingSettings settings);
    }
}
