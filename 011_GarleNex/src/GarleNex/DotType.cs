namespace GarleNex
{
    /// <summary>
    /// Types of supported DOTS include ownship waypoints, friend sitreps, and foe sitreps.
    /// </summary>
    public enum DotType
    {
        /// <summary>
        /// WAYPOINT is the zero value, so an uninitialized DotType reads as a waypoint.
        /// </summary>
        WAYPOINT = 0,
        FRIEND = 1,
        FOE = 2
    }

}
