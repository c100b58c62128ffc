namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// The sort order of the property-grid categories of a station.
    /// </summary>
    public enum CategoryOrder
    {
        StationInformation = 0
    }
}
