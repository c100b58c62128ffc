namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// A delegate to be used when a PPP peer IP address changes.
    /// </summary>
    public delegate void PPPPeerIPAddressChangedEventHandler(IHPWIPStation sender, PPPPeerIPAddressChangedEventArgs e);
}
