namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes plugin behavior for stations that can generate and/or report advanced postiion reports.
    /// </summary>
    public interface IAdvancedPositionReportingStation
    {
        /// <summary>
        /// Gets or sets the advanced position reporting transmit method instance this station is using.
        /// </summary>
        IAdvancedPositionReportingGenerator APRGenerator{ get; }

        /// <summary>
        /// Gets or sets the advanced position reporting recieve method instance this station is using.
        /// </summary>
        IAdvancedPositionReportingRecipient APRRecipient { get; }
    }
}
