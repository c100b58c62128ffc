/*
 * Provides the RF7800S AbstractHeadsetSecurityMap type, adding no members, so all behaviour is
 * inherited.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Xml.Serialization;


namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_HeadsetSecurityMap : AbstractHeadsetSecurityMap
	{

		#region Declares
		#endregion

		#region Constructor
		#endregion
	}
}
