namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// The subnet mask changed event handler delegate.
    /// </summary>
    /// <param name="sender">is the WirelessIPStations object that changed.</param>
    /// <param name="e">the wireless network argument class.</param>
    public delegate void SubnetMaskChangedEventHandler(
        object sender, SubnetMaskChangedEventArgs e);
}
