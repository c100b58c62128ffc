using TorteMex.PPS.CPA.Contracts;
using System.ComponentModel;



namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	[TypeConverterAttribute(typeof(RF7800S_ConfigurationOptions.RF7800S_ConfigurationOptions_TypeConverter_ForceExpand))]
	public partial class RF7800S_ConfigurationOptions : AbstractConfigurationOptions
	{
		#region Declares

		
		#endregion
		
		#region Constructor
		#endregion
	}
}
