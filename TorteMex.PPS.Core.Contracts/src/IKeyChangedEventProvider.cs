using System;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Defines a shared interface for getting key changed events since ANW2 uses EventHandler, IP uses
    // a custom IPProviderEventHandler, and the interface can't define both
    //
    public interface IKeyChangedEventProvider
    {
        /// <summary>
        /// Uses the plain EventHandler so that both ANW2 and IP providers can implement it.
        /// </summary>
        event EventHandler StateChanged;
    }
}
