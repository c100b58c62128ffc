/*
 * Subclasses AbstractHeadsetSecurity with no members of its own; everything comes from the base.
 */
using System.Xml.Serialization;
using TorteMex.PPS.CPA.Contracts;



namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_HeadsetSecurity : AbstractHeadsetSecurity
	{
		#region Declares
		#endregion

		#region Constructor
		#endregion
	}
}
