using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// The reset items that a configuration and its children support.
    /// </summary>
    public class ResetableItemCollection : List<ResetableItem>
    {
        public void Add(ResetableItem[] items)
        {
            AddRange(items);
        }
    }
}
