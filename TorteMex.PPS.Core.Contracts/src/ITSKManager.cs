/*
 * Manages the plan's TSKs. It is initialised from platform services, creates default TSKs, and
 * adds, deletes and records changes to them. It also exposes the TSKs with their events object and
 * resource manager.
 */
using System.Collections.Generic;
using System.Resources;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITSKManager : ICommunicationPlanData, IExportableToXml
    {
        void Initialize(IPlatformServiceResolver platformServices);

        ITSK CreateDefaultTSK();

        void DeleteTSKs(List<ITSK> tsksToDelete);
        void AddTSKs(List<ITSK> tsksToAdd);
        void TSKModified(ITSK originalTSK, ITSK modifiedTSK);

        /// <summary>
        /// Returns name and value string pairs for reporting, as an ordered list.
        /// </summary>
        List<KeyValuePair<string, string>> GenerateReportableNameValuePairs();

        ResourceManager ResourceManager { get; }
        ITSKEventsObject EventsObject { get; }
        ITSK[] TSKs { get; }
    }
}
