/*
 * Read-only situational awareness settings. Every numeric and boolean setting is nullable, so
 * callers must handle null for each one.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISituationalAwarenessSource
    {
        bool? SituationalAwarenessEnabled { get; }
        IIPAddress DestinationIP { get;}
        int? Interval { get; }
        int? Distance { get; }
        int? StaleTime { get; }
        int? TimeToLive { get; }
        int? Port { get; }
        bool? ReportOnPTT { get; }
        string Mode { get; }
        string Protocol { get; }
    }
}
