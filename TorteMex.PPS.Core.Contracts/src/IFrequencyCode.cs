/*
 * Describes one frequency code with optional downlink and uplink values, a display string, a
 * channel ID, a bandwidth, active and read-only flags, and wideband/narrowband queries.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Used by IFrequencyCodeProvider.
    /// </summary>
    public interface IFrequencyCode : IExportableToXml
    {
        bool IsWideband();

        bool IsNarrowband();

        /// <summary>
        /// Downlink and Uplink are nullable, so callers must handle a code that has no value set.
        /// </summary>
        double? Downlink { get; set; }

        double? Uplink { get; set; }
        string DisplayString { get; set; }
        int ChannelID { get; set; }
        IStringEnum Bandwidth { get;  set; }

        bool IsActive { get; set; }
        bool ReadOnly { get; set; }
    }
}
