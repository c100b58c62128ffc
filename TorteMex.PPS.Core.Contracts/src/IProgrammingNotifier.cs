/*
 * Lets listeners subscribe to the ProgrammingStarted event through one contract.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IProgrammingNotifier
    {
        event ProgrammingEvent ProgrammingStarted;
    }
}
