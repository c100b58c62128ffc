using System.Collections.Generic;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// A path with weight between different locations
    /// </summary>
    public class ConnectionPath : List<object>, IConnectionPath
    {
        #region Public Methods

        public ConnectionPath()
        {
            // A new path starts as unreachable, which is what the shortest-route search relies on
            // as its starting distance.
            Metric = UnreachableMetric;
        }

        /// <summary>
        /// Distance of the path
        /// </summary>
        public int Metric
        {
            get;
            set;
        }
        /// <summary>
        /// Calculate metric of the path
        /// </summary>
        /// <returns>A path metric</returns>
        public int CalculateMetric()
        {
            int result = 0;
            foreach (object loc in this)
            {
                // Only waveforms of this type add to the total, so a path made only of stations
                // has a metric of 0.
                if (loc is IANW2Waveform2)
                {
                    result += ((IANW2Waveform2)loc).Metric;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns metric distance that is unreachable
        /// </summary>
        public static int UnreachableMetric
        {
            get { return int.MaxValue; }
        }

        /// <summary>
        /// Create a coppy of this object
        /// </summary>
        /// <returns></returns>
        public IConnectionPath Clone()
        {
            ConnectionPath cp = new ConnectionPath();
            // The stored Metric is copied as it is and is not recalculated from the elements.
            cp.Metric = this.Metric;
            foreach (object o in this)
            {
                cp.Add(o);
            }
            return cp;
        }
        #endregion Public Methods

        void IConnectionPath.InsertRange(int index, IEnumerable<object> collection)
        {
            this.InsertRange(index, collection);
        }
    }
}
