/*
 * Callback for a station whose preset assignment is changing, with PresetAssignmentChangingArg
 * data.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void PresetAssignmentChangingEH(IStation sender,
        PresetAssignmentChangingArg e);
}
