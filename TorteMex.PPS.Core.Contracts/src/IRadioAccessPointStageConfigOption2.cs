/*
 * Adds a flag to the RAP stage option for programming every substation.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IRadioAccessPointStageConfigOption2 : IRadioAccessPointStageConfigOption
    {
        bool AlwaysProgramAllSubstations { get; set; }
    }
}
