using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;
namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for IPSEC owned SAD entries.
    /// </summary>
    public interface ISADEntryV2IPSec : IEntryV2<IIPSecWAdvancedStationFeature>,
        IKeySlotConsumer
    {
        /// <summary>
        /// Gets or sets the key associated with this sad entry.
        /// </summary>
        new ITEK Key { get; set; }

        /// <summary>
        /// Gets or sets the effective month of this entry.
        /// </summary>
        int EffectiveMonth { get; set; }

        /// <summary>
        /// Gets or sets the effective year of this entry.
        /// </summary>
        int EffectiveYear { get; set; }
    }
}
