using System.Drawing;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // A display object for a map.  Owns one or more map items.
    //
    public interface IMapDisplay
    {
        /// <summary>
        /// The map that this display draws on.
        /// </summary>
        IMap Map { get; }

        /// <summary>
        /// Raised when HotSpot moves. DisplayChanged covers other visual changes.
        /// </summary>
        event System.EventHandler HotSpotChanged;

        Point HotSpot { get; }

        event System.EventHandler DisplayChanged;
    }

    //
    // An interface that *can* be displayed on a map
    //
    public interface IMapDisplayable
    {
        /// <summary>
        /// Returns a display object for the given map. One object can have a display on each of
        /// several maps.
        /// </summary>
        IMapDisplay GetDisplay(IMap map);
    }

}
