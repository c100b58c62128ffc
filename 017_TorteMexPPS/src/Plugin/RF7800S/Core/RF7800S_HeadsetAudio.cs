/*
 * Subclasses AbstractHeadsetAudio without new members, and points its TypeConverter attribute at a
 * nested converter derived from the base class's converter.
 */
using TorteMex.PPS.CPA.Contracts;
using System.ComponentModel;
using System.Windows.Forms;



namespace TorteMex.PPS.Plugin.RF7800S.Core
{ 
	[TypeConverterAttribute(typeof(RF7800S_HeadsetAudio.RF7800S_HeadsetAudio_TypeConverter_ForceExpand))]
	public class RF7800S_HeadsetAudio : AbstractHeadsetAudio
	{
		#region Declares

		#endregion

		#region Constructor
		#endregion

		#region Class RF7800S_HeadsetAudio_TypeConverter_ForceExpand 
		/// <summary>
		/// The new modifier hides the inherited nested converter of the same name, so the attribute
		/// above resolves to this type.
		/// </summary>
		public new class RF7800S_HeadsetAudio_TypeConverter_ForceExpand : AbstractHeadsetAudio.AbstractHeadsetAudio_TypeConverter_ForceExpand
		{
			public RF7800S_HeadsetAudio_TypeConverter_ForceExpand(){}
		}
		#endregion
	}
}
