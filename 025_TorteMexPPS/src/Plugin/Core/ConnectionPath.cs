/*
 * Holds an ordered list of arbitrary objects with a stored metric that starts as int.MaxValue, the
 * unreachable marker. CalculateMetric returns a summed metric but does not store it, so callers
 * must assign Metric themselves.
 */
using System.Collections.Generic;


using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    public class ConnectionPath : List<object>, IConnectionPath
    {
        public ConnectionPath()
        {
            Metric = UnreachableMetric;
        }

        #region IConnectionPath Members

        public int Metric { get; set; }

        public int CalculateMetric()
        {
            int metric = 0;

            foreach (object obj in this)
            {
                // Only IANW2Waveform2 items add to the sum; other objects count as zero, and an
                // empty path yields 0.
                if (obj is IANW2Waveform2)
                {
                    metric += ((IANW2Waveform2)obj).Metric;
                }
            }

            return metric;
        }

        public static int UnreachableMetric
        {
            get { return int.MaxValue; }
        }

        public IConnectionPath Clone()
        {
            ConnectionPath path = new ConnectionPath();
            // Copies the stored Metric rather than recalculating it; the elements are added by
            // reference.
            path.Metric = this.Metric;
            foreach (object obj in this)
            {
                path.Add(obj);
            }

            return path;
        }

        void IConnectionPath.InsertRange(int index, IEnumerable<object> collection)
        {
            // Forwards the interface call to List<object>.InsertRange.
            this.InsertRange(index, collection);
        }

        #endregion
    }
}
