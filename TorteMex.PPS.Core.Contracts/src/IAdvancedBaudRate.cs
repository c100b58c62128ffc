namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the ability to add baud rates to a radio type.
    /// </summary>
    public interface IAdvancedBaudRate
    {
        /// <summary>
        /// Adds baudrates to the baudrates associated with a particular radio type.
        /// </summary>
        /// <param name="radioTypeName">Radio type for which to set the baud rate list.</param>
        /// <param name="items">List of baud rates</param>
        void AddBaudRates(string radioTypeName, params string[] items);
    }
}
