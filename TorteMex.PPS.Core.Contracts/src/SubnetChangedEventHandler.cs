using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Delegate to notify of IP address changes, delegates to HandlerSubnetChanged.
    /// </summary>
    /// <param name="sender">is the Network object that changed.</param>
    /// <param name="e">the wireless network argument class.</param>
    public delegate void SubnetChangedEventHandler(
        object sender, SubnetChangedEventArgs e);
}
