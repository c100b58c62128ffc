using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;


namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HAIPE Station Feature.
    /// When present on a station, this interface indicates that the station implements the HAIPE
    /// security protocol.
    /// 
    /// Part of Solutions Team (Group F).
    /// </summary>
    public interface IHAIPEStationFeature : IIPSecStationFeature
    {
        /// <summary>
        /// Instance of the HAIPE Advanced Configuration.
        /// </summary>
        IHAIPEAdvancedConfiguration Advanced { get; }

        /// <summary>
        /// Instance of the IPHeader Configuration.
        /// </summary>
        IIPHeaderConfiguration IPHeader
        {
            // Settable so the header configuration can be replaced as a whole.
            get; set;
        }

        /// <summary>
        /// Multicast Address Add Event Handler
        /// </summary>
        /// <param name="multicastAddress"></param>
        /// <param name="keyChain"></param>
        void HandleMulticastAddressAdd(IIPAddress multicastAddress, int keyChain);

        /// <summary>
        /// Multicast Address Remove Event Handler
        /// </summary>
        /// <param name="multicastAddress"></param>
        /// <param name="keyChain"></param>
        void HandleMulticastAddressRemove(IIPAddress multicastAddress, int keyChain);

        /// <summary>
        /// Instance of the Dynamic Discovery Configuration.
        /// </summary>
        IDynamicDiscoveryConfiguration DynamicDiscovery { get; set; }

        /// <summary>
        /// Instance of the IKE Configuration.
        /// </summary>
        IIKEConfiguration IKE { get; set; }

        /// <summary>
        /// Instance of the TFS Configuration.
        /// </summary>
        ITFSConfiguration TFS { get; set; }
    }
}
