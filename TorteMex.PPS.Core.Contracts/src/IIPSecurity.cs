namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IPSecurity
    /// </summary>
    /// <verified>[1.0.1.5]</verified>
    public interface IIPSecurity
    {
        /// <summary>
        /// Client Trust IPAddress
        /// </summary>
        IIPAddress CTIPAddress { get; set; }
        
        /// <summary>
        /// Client Trust IPAddressMask
        /// </summary>
        IIPAddress CTIPAddressMask { get; }       
    }

    /// <summary>
    /// IPSecurity2
    /// </summary>
    public interface IIPSecurity2 : IIPSecurity
    {
        /// <summary>
        /// One entry per IPSec tunnel.
        /// </summary>
        System.Collections.Generic.IList<IIPSecurityItem> IPSecurityItems { get; }
    }
}
