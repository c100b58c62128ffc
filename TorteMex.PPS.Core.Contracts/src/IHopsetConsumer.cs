using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{ 
    /// <summary>
    /// HopsetConsumer contract
    /// </summary>
    public interface IHopsetConsumer : IAbstractWaveformManager
    {
        /// <summary>
        /// Determines if the list of hopsets to be removed can be removed(not in use).
        /// </summary>
        /// <param name="hopsetsToDelete"></param>
        /// <returns></returns>
        bool CanRemoveHopsets(IList<IHopset> hopsetsToDelete);

        /// <summary>
        /// Determines if the hopset is in use and, therefore, cannot be modified.
        /// </summary>
        /// <param name="originalHopset"></param>
        /// <param name="newHopset"></param>
        /// <returns></returns>
        bool CanModifyHopset(IHopset originalHopset, IHopset newHopset);

        /// <summary>
        /// Determines if the hopset is in use.
        /// </summary>
        /// <param name="hopset"></param>
        /// <returns></returns>
        bool IsHopsetInUse(IHopset hopset);
    }
}
