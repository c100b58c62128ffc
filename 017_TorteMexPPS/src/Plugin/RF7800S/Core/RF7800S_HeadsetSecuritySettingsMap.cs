/*
 * Subclasses AbstractHeadsetSecuritySettingsMap with no members of its own, so all its behaviour
 * is inherited unchanged.
 */
using TorteMex.PPS.CPA.Contracts;
using System.CodeDom;
using System.Xml.Serialization;



namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_HeadsetSecuritySettingsMap : AbstractHeadsetSecuritySettingsMap
	{
		#region Declares
		#endregion

		#region Constructor
		#endregion
	}
}
