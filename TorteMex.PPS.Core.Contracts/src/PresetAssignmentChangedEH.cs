/*
 * Preset-assignment change callback taking the sending station and PresetAssignmentChangedEventArg
 * data.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void PresetAssignmentChangedEH(IStation sender,
        PresetAssignmentChangedEventArg e);
}
