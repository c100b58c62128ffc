/*
 * Adds no members; all USB property behaviour comes from AbstractHeadsetUsbProperties.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Xml.Serialization;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_HeadsetUsbProperties : AbstractHeadsetUsbProperties
	{
		#region Declares
		#endregion
	}
}
