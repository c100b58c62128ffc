using System;

namespace TorteMex.PPS.Core.Contracts
{
    public class StationAddressChangedEventArgs : EventArgs
    {
    }
}
