using System.Collections.Generic;

namespace GarleNex
{
    /// <summary>
    /// Raw Situation Awareness data consumers are classes that receive data directly
    /// from raw data sources via UpdateHandler_A.
    /// </summary>
    public interface IRawSADataConsumer : ISAHandler 
    {
        /// <summary>
        /// Receives real time SA updates via event delegate or from
        /// periodic polling via an UpdateDelegate.
        /// </summary>
        /// <param name="Reports"></param>
        void UpdateHandler_A(List<SAReport> Reports);
    }
}
