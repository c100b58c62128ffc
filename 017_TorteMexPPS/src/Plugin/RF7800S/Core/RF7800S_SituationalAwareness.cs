/*
 * Subclasses AbstractSituationalAwareness with no new state, and points its TypeConverter
 * attribute at a nested converter that derives from the base class's converter and adds only a
 * public parameterless constructor.
 */
using TorteMex.PPS.CPA.Contracts;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;



namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	[TypeConverter(typeof(RF7800S_SituationalAwareness.RF7800S_SituationalAwareness_TypeConverter_ForceExpand))]
	public class RF7800S_SituationalAwareness : AbstractSituationalAwareness
	{

		#region Declares
		#endregion

		#region Constructor
		#endregion

		#region Class RF7800S_SituationalAwareness_TypeConverter_ForceExpand
		/// <summary>
		/// The new modifier hides the inherited nested converter name, so the attribute resolves to
		/// this type.
		/// </summary>
		public new class RF7800S_SituationalAwareness_TypeConverter_ForceExpand : AbstractSituationalAwareness.AbstractSituationalAwareness_TypeConverter_ForceExpand
		{
			public RF7800S_SituationalAwareness_TypeConverter_ForceExpand()
			{
			}
		}
		#endregion

	}
}
