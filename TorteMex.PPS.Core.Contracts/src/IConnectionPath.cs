/*
 * An ordered list of objects forming a path, with a settable metric, its calculation, a clone and
 * range insertion.
 */
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IConnectionPath : IList<object>
    {
        int Metric { get; set; }
        int CalculateMetric();
        IConnectionPath Clone();
        void InsertRange(int index, IEnumerable<object> collection);
    }
}
