namespace TorteMex.PPS.Plugin.TGW2.Core
{
    /// <summary>
    /// The headset feature of a TGW2 waveform: the streams of its primary outputs.
    /// </summary>
    public interface ITGW2Headset
    {
        HeadsetAudioStreamEnum PrimaryRightStreams { get; set; }
        HeadsetAudioStreamEnum PrimaryLeftStreams { get; set; }
    }
}
