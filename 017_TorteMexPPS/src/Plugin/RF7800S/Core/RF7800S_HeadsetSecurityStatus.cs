/*
 * Subclasses AbstractHeadsetSecurityStatus without adding members, so its status data and
 * behaviour come from the base.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Drawing.Design;
using System.Xml.Serialization;


namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_HeadsetSecurityStatus : AbstractHeadsetSecurityStatus
	{
		#region Constructor
		#endregion
	}
}
