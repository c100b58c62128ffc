using TorteMex.PPS.Core.Contracts;
using WarningDialogOptions = TorteMex.PPS.Plugin.Core.AbstractWaveformManagerConfigOption.WarningDialogOptions;
namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// Interface that represents an abstract RF7800S configuration option.
    /// </summary>
    public interface IAbstractRF7800SConfigOption : IDefaultStationConfigurationOption
    {
        /// <summary>
        /// Gets or sets whether the advanced headset properties window is shown
        /// </summary>
        WarningDialogOptions ShowAdvancedHeadsetProperties { get; set; }
    }
}
