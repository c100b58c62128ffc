using System.Collections.Generic;

namespace TorteMex.PPS.Plugin.TGW2.Core
{
    /// <summary>
    /// The Data/Voice feature of a TGW2 waveform, as the waveform runs its rules, lists its
    /// pending changes and rolls them back.
    /// </summary>
    public interface IDataVoice
    {
        void ExecuteRules();
        List<string[]> GetChanges(string modifiedProperty);
        void HandleRollback(bool doRollback);
    }

    /// <summary>
    /// The Data/Voice feature as the waveform upgrades older relay and rebroadcast settings.
    /// </summary>
    public interface IDataVoice2
    {
        void SetSlotFrameType(TDMAFrame.TDMAFrameType frameType);
        void SetActiveRebroadcast(bool activeRebroadcast);
    }
}
