/*
 * Adds no members; all network behaviour is inherited from AbstractNetwork.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;
using System.Xml.Serialization;


namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_Network : AbstractNetwork
	{
		#region Declares

		#endregion
	}
}
