/*
 * Split-site settings for a station: enable and dual-sideband flags, address and port, secondary
 * flag, DSB station name and a dialog editing flag. ISplitSite2 adds read-only receive and
 * transmit names.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISplitSite
    {
        bool Enabled { get; set; }
        bool DualSideband { get; set; }
        IIPAddress SplitSiteAddress { get; set; }
        int SplitSitePort { get; set; }
        /// <summary>
        /// The linked station is read-only in this contract and changes only through
        /// SetLinkedStation.
        /// </summary>
        IStation LinkedStation { get; }
        void SetLinkedStation(IStation station);
        bool IsSecondary { get; set; }
        string DSBStationName { get; set; }
        bool DSBDialogEditing { get; set; }
    }

	public interface ISplitSite2 : ISplitSite
	{
		string SplitSiteRxName { get; }
		string SplitSiteTxName { get; }
	}
}
