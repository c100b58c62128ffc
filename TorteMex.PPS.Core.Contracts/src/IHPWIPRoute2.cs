using TorteMex.PPS.CPA.Contracts;
using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IHPWIPRoute2 Data contract
    /// </summary>
    public interface IHPWIPRoute2 : IHPWIPRoute
    {
        /// <summary>
        /// Raised when the route's state changes.
        /// </summary>
        event EventHandler StateChanged;

                IStation OriginStation   // station on which Route entry is defined (if any)
        {
            get;
            set;
        }
    }
}
