namespace TorteMex.PPS.Core.Contracts
{
    // Contract that waveforms using IIPAddress must support
    public delegate void IPAddressEvent(string address);
    /// <summary>
    /// Like IPAddressEvent, but also reports which object raised the change.
    /// </summary>
    public delegate void IPAddressEventWithSource(string address, object source);
}
