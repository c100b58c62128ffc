namespace TorteMex.PPS.Plugin.FixedFrequency
{
    /// <summary>
    /// The versions of the Fixed Frequency/LOS waveform's serialized data. Version 1 data still names the key
    /// property "KeyName" where the Falcon III product names it "TekID".
    /// </summary>
    public enum SerializationVersion
    {
        Version_1 = 1,
        Version_2 = 2
    }
}
