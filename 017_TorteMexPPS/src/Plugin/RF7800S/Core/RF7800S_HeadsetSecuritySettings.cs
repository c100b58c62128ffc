/*
 * Subclasses AbstractHeadsetSecuritySettings with no members of its own, so every setting and
 * behaviour is inherited.
 */
using TorteMex.PPS.CPA.Contracts;
using System.CodeDom;
using System.Xml.Serialization;



namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_HeadsetSecuritySettings : AbstractHeadsetSecuritySettings
	{
		#region Declares
		#endregion
		#region Constructor
		#endregion
	}
}
