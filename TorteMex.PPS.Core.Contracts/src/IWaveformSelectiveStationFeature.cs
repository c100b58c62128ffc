using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;



namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// A conveyance that can support different types of stations.
    /// <para>Supporting this interface will allow the conveyance to change the display on the toolbars
    ///       and the addition of the conveyance to the network to enable/disable if the station
    ///       being used to add the conveyance to a network is not supported by the conveyance.</para>
    ///       <seealso cref="TorteMex.PPS.Core.Contracts.IWaveformSelectiveStationFeature"/>
    /// </summary>
    public interface IWaveformSelectiveStationFeature
    {
        /// <summary>
        /// Returns a list of strings containing the CSIs for the types of stations
        /// that the conveyance is compatible with.
        /// <para>This list is checked when the toolbars are loaded or when a 
        ///     station passes its conveyance to an network explicitly through
        ///     addConveyance.</para>
        /// </summary>
        List<string> SupportedStationTypes { get; }

    }
}
