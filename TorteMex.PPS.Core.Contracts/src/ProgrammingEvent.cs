using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// An event handler to be used for when a conveyance fires a programming event
    /// </summary>
    /// <param name="source">The conveyance that generated the event.</param>
    /// <param name="args">No event arguments needed, but an args allows for custom conveyances to use customer arguments.</param>
    /// <param name="programmingStatus">The contract for the programming status for the current programming occurance.</param>
    public delegate void ProgrammingEvent(TorteMex.PPS.CPA.Contracts.IProgrammable source, EventArgs args, TorteMex.PPS.CPA.Contracts.IProgrammingStatus programmingStatus);
}
