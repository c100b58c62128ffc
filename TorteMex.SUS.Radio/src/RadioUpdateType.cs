namespace TorteMex.SUS.Radio
{
    /// <summary>
    /// Indicates whether a USB state indicates attachment or removal.
    /// </summary>
    public enum DeviceState { DeviceArrival, DeviceRemoved, DeviceEnterSuspend, DeviceResumeSuspend, Unknown,
        DeviceAttached = DeviceArrival };

    /// <summary>
    /// Tells whether the number of radios found is acceptable, too low or too high.
    /// </summary>
    public enum RadioListValidity { Valid, TooFew, TooMany,
        // Other names callers use for the values above.
        VALID = Valid, Full = Valid, Connected = Valid, TooFewRadios = TooFew, Disconnected = TooFew,
        TooManyRadios = TooMany, MultipleRadios = TooMany, MULTIPLERADIOERROR = TooMany };

    /// <summary>
    /// Whether a list update adds or removes a radio.
    /// </summary>
    public enum RadioListUpdateType { Added, Removed,
        RADIO_ADDED = Added, RadioDeviceDisconnect = Removed };
}
