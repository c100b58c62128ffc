using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void HopsetModifiedEventHandler(object sender, EventArgs e);
}
