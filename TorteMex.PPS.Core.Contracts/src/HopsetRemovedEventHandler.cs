using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void HopsetRemovedEventHandler(object sender, EventArgs e);
}
