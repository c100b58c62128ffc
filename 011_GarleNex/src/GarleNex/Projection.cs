namespace GarleNex
{
    /// <summary>
    /// Supported coordinate projection systems in the situation awareness display.
    /// </summary>
    public enum Projection
    {
        /// <summary>
        /// GEOGRAPHIC is the zero value and the only member, so every unset Projection resolves to
        /// it.
        /// </summary>
        GEOGRAPHIC = 0
    }
}
