using TorteMex.PPS.CPA.Contracts;
using System.Resources;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Event listener used to signal that there has been a change(added, removed, modified) in the HopsetList.
    /// </summary>

    public interface IHopsetEventsObject
    {
        /// <summary>
        /// HopsetsAdded
        /// </summary>
        event HopsetsAddedEventHandler HopsetsAdded;

        /// <summary>
        /// HopsetRemoved
        /// </summary>
        event HopsetRemovedEventHandler HopsetsRemoved;

        /// <summary>
        /// HopsetModified
        /// </summary>
        event HopsetModifiedEventHandler HopsetModified;
    }
}
