namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the objects needed for per-user access information
    /// </summary>
    public interface IAccessTableEntry : TorteMex.PPS.CPA.Contracts.IExportableToXml
    {
        /// <summary>
        /// Gets or sets the Username string
        /// </summary>
        string Username { get; set; }
        /// <summary>
        /// Gets or sets the read view associated with Username
        /// </summary>
        string ReadView { get; set; }
        /// <summary>
        /// Gets or sets the write view associated with Username
        /// </summary>
        string WriteView { get; set; }
    }
}
