using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void HopsetsAddedEventHandler(object sender, EventArgs e);
}
