/*
 * An obsolete single entry point taking an object array; any use draws a compiler warning pointing
 * to IFIIIProgrammingTransferStatus.
 */
#region Using Directives

using System;

#endregion

namespace TorteMex.PPS.Core.Contracts
{
    [Obsolete("This interface is no longer used.  Use IFIIIProgrammingTransferStatus interface instead.")]
    public interface IFIIIProcessAdditionalProgramming
    {
        void PerformAdditionalProgramming(object[] additionalProgrammingParam);
    }
}
