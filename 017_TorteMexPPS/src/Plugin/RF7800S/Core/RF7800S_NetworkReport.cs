/*
 * Adds no members; all report behaviour is inherited from AbstractNetworkReport.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Xml.Serialization;


namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_NetworkReport : AbstractNetworkReport
	{
		#region Declares
		#endregion
	}
}
