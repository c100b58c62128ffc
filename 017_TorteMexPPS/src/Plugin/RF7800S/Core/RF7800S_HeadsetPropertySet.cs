/*
 * Adds no members to AbstractHeadsetPropertySet, so every property and behaviour is inherited.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;
using System.Xml.Serialization;


namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_HeadsetPropertySet : AbstractHeadsetPropertySet
	{
		#region Constructor
		#endregion
	}
}
