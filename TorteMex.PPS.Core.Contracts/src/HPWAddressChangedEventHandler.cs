using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void HPWAddressChangedEventHandler(object sender, EventArgs e);
}
