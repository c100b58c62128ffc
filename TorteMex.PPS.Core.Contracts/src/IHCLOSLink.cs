using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HCLOSLink contract.
    /// </summary>
    public interface IHCLOSLink
    {
        /// <summary>
        /// Integer to identify the link.
        /// </summary>
        int LinkID { get; }
        /// <summary>
        /// The sector subscriber station.
        /// </summary>
        IStation SectorSubscriber { get; }
        /// <summary>
        /// Integer value of the burst rate on the downlink.
        /// </summary>
        int DownlinkBurstRateAsInt { get; set; }
        /// <summary>
        /// Integer value of the burst rate on the uplink.
        /// </summary>
        int UplinkBurstRateAsInt { get; set; }
        /// <summary>
        /// Integer value(s) of the burst rate options.
        /// </summary>
        int[] BurstRateOptionsAsInt { get; }
    }
}
