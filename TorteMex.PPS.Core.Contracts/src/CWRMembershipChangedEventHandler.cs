using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void CWRMembershipChangedEventHandler(object sender, EventArgs e);
}
