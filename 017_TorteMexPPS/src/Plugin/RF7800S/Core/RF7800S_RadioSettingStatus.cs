/*
 * Subclasses AbstractRadioSettingStatus without adding or overriding any members, so its behaviour
 * is entirely the base class's.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Xml.Serialization;
using System.Windows.Forms;



namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	public class RF7800S_RadioSettingStatus : AbstractRadioSettingStatus
	{
		#region Declares

		#endregion

		#region Constructor
		#endregion

		#region Method Overrides

		#endregion
	}
}
