/*
 * Exposes read-only front panel settings: a persistent login flag plus backlight level, contrast,
 * mode and time as integers.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Front Panel Interface Contract
    /// </summary>
    public interface IFrontPanelInterface
    {
        bool PersistentLogin { get; }

        int BacklightLevel { get; }
        int Contrast { get; }
        /// <summary>
        /// The mode is carried as an int rather than as an enum type.
        /// </summary>
        int BacklightModeAsInt { get;  }
        int BacklightTime { get; }
    }
}
