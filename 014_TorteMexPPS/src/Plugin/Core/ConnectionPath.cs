using System;
using System.Collections.Generic;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    public class ConnectionPath : List<Object>, IConnectionPath
    {
        public ConnectionPath()
        {
            // A new path counts as unreachable until Metric is set; CalculateMetric never updates
            // Metric.
            this.Metric = ConnectionPath.UnreachableMetric;
        }

        /// <summary>
        /// A sum of the metrics of sub-waveforms being used along this path
        /// </summary>
        public Int32 Metric { get; set; }

        /// <summary>
        /// Returns a sum of the metrics of sub-waveforms being used along this path
        /// </summary>
        /// <returns>A sum of the metrics of sub-waveforms being used along this path</returns>
        public Int32 CalculateMetric()
        {
            // Only IANW2Waveform2 items add to the sum, so an empty path or one without waveforms
            // yields 0. The sum is unchecked and wraps past Int32.MaxValue.
            Int32 metric = 0;
            foreach (Object o in this)
            {
                if (o is IANW2Waveform2)
                {
                    metric += ((IANW2Waveform2)o).Metric;
                }
            }
            return metric;
        }

        /// <summary>
        /// The distance used when the path is unreachable
        /// </summary>
        public static Int32 UnreachableMetric
        {
            // Int32.MaxValue so any reachable path compares as shorter.
            get { return Int32.MaxValue; }
        }

        #region ICloneable Members

        public IConnectionPath Clone()
        {
            // Items are shared, not copied.
            ConnectionPath clone = new ConnectionPath();
            clone.Metric = this.Metric;
            foreach (Object o in this)
            {
                clone.Add(o);
            }
            return clone;
        }

        #endregion

        #region IConnectionPath Members

        void IConnectionPath.InsertRange(int index, IEnumerable<object> collection)
        {
            this.InsertRange(index, collection);
        }

        #endregion
    }
}
