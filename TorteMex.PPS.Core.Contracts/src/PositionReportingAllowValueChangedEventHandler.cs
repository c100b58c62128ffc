/*
 * Callback type receiving a network and a bool allow value for position reporting.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public delegate void PositionReportingAllowValueChangedEventHandler(TorteMex.PPS.CPA.Contracts.INetwork network, bool allow);
}
