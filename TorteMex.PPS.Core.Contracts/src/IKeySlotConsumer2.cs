using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Lets a consumer leave its waveform data out of serialization.
    /// </summary>
    public interface IKeySlotConsumer2 : IKeySlotConsumer
    {
        // Determines if this waveform data should be serialized or not
        bool ShouldBeSerialized { get; }
    }
}
