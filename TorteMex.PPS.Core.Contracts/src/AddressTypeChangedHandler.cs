using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void AddressTypeChangedHandler(object sender, EventArgs e);
}
