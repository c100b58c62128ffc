namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the ISNMPAuthenticationViewTableEntry, which contains view information associated with users
    /// </summary>
    public interface IAuthenticationViewTableEntry : TorteMex.PPS.Core.Contracts.ISNMPSharedTableEntry, TorteMex.PPS.CPA.Contracts.IExportableToXml
    {
        /// <summary>
        /// Gets or sets the view name
        /// </summary>
        string ViewName { get; set; }

        /// <summary>
        /// Gets or sets the view tree
        /// </summary>
        string Tree { get; set; }

        /// <summary>
        /// Gets or sets the mask string
        /// </summary>
        string Mask { get; set; }

        /// <summary>
        /// Gets or sets the actions as integer
        /// </summary>
        int ActionAsInt { get; set; }
    }
}
