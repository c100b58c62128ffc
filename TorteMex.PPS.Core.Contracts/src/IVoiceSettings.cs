namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface that describes the "Voice" configuration of the ANW2 Audio Waveform
    /// </summary>
    public interface IVoiceSettings
    {
        /// <summary>
        /// Voice settings; beeps and headset voltage are integer codes.
        /// </summary>
        int Volume { get; }
        bool ALCEnable { get; }
        bool SpeakerEnable { get; }
        bool HeadsetSidetoneEnable { get;  }
        bool ANCSidetoneEnable { get;  }

        int BeepsEnableAsInt { get; }
        bool HeadsetEnable { get; }
        int HeadsetVoltageAsInt { get; }
    }
}
