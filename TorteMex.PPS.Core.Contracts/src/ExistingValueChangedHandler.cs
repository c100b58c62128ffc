using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void ExistingValueChangedHandler(object sender, EventArgs e);
}
