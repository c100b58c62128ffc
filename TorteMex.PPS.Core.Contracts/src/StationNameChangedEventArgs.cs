using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public class StationNameChangedEventArgs : EventArgs
    {
        public StationNameChangedEventArgs(IStation station, string previousName)
        {
            Station = station;
            PreviousName = previousName;
        }
        public IStation Station { get; private set; }
        public string PreviousName { get; private set; }
    }
}
