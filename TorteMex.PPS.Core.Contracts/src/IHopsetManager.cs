using System;
using System.Xml;
using System.Resources;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;


namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HopsetManager data contract
    /// </summary>
    public interface IHopsetManager : ICommunicationPlanData
    {
        /// <summary>
        /// Initializes HopsetDataManager with platform services.
        /// </summary>
        /// <param name="platformServices"></param>
        void Initialize(IPlatformServiceResolver platformServices);

        /// <summary>
        /// Imports a hopset into the HopsetManager.  Validates the hopset to ensure non-conflicting hopsetIDs.
        /// </summary>
        /// <param name="hopset"></param>
        /// <returns></returns>
        bool ImportHopset(IHopset hopset);

        /// <summary>
        /// ResourceManager for Waveform_v4 in M40
        /// </summary>
        ResourceManager ResourceManager { get; }

        /// <summary>
        /// Number of hopsets in the list.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Instance of the Hopset Events Object.
        /// </summary>
        IHopsetEventsObject EventsObject { get; }

        /// <summary>
        /// Creates a hopset based on the default settings of the hopsetList.
        /// </summary>
        /// <returns></returns>
        IHopset CreateDefaultHopset();

        /// <summary>
        /// Deletes a hopset from the list of hopsets.
        /// </summary>
        /// <param name="hopsetsToDelete"></param>
        void DeleteHopsets(List<IHopset> hopsetsToDelete);

        /// <summary>
        /// Adds a hopset to the list of hopsets.
        /// </summary>
        /// <param name="hopset"></param>
        void AddHopset(IHopset hopset);

        /// <summary>
        /// Adds a list of hopsets to the HopsetList.
        /// </summary>
        /// <param name="hopsetsToAdd"></param>
        void AddHopsets(IList<IHopset> hopsetsToAdd);

        /// <summary>
        /// Signals a change in the Hopset List
        /// </summary>
        /// <param name="originalHopset"></param>
        /// <param name="modifiedHopset"></param>
        void HopsetModified(IHopset originalHopset, IHopset modifiedHopset);

        /// <summary>
        /// Finds a hopset in the hopsetList based on the HopsetID.
        /// </summary>
        /// <param name="hopsetID"></param>
        /// <returns></returns>
        IHopset FindHopset(string hopsetID);

        /// <summary>
        /// List of Hopsets in an IHopset[] format.
        /// </summary>
        IHopset[] Hopsets { get; }

        /// <summary>
        /// Writes the Hopsets to an xml parent node.
        /// </summary>
        /// <param name="parentNode"></param>
        void ToXml(XmlNode parentNode);

        /// <summary>
        /// Imports a hopset to the quicklook hopsetList.
        /// </summary>
        /// <param name="quicklookNetNode"></param>
        /// <param name="nsManager"></param>
        void ImportHopsetFromInterchange(XmlNode quicklookNetNode, XmlNamespaceManager nsManager);

        /// <summary>
        /// Determines if the hopsetID is already in use on the HopsetList.
        /// </summary>
        /// <param name="hopsetID"></param>
        /// <returns></returns>
        bool IsHopsetIDInUse(string hopsetID);

        /// <summary>
        /// Generates a list of key/value pairs for the HopsetData.
        /// </summary>
        /// <returns></returns>
        List<KeyValuePair<string, string>> GenerateReportableNameValuePairs();
    }
}
