namespace GarleNex
{
    /// <summary>
    /// Available geodesic coordinate systems.
    /// </summary>
    public enum Datum
    {
        /// <summary>
        /// WGS84 is the zero value, so an unset Datum field defaults to it.
        /// </summary>
        WGS84 = 0
    }
}
