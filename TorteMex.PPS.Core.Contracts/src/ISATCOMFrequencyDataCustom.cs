/*
 * Defines communication plan data for a user-defined list of satellite frequency codes and a set
 * of display strings keyed by integer id. Codes and strings are added one at a time through
 * separate methods and cleared as a whole. The enable flag is read and written through overloads
 * with the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISATCOMFrequencyDataCustom : ICommunicationPlanData
    {
        IEnumerable<ISatelliteChannelFreqCode> GetFrequencyCodeList();

        string[] DisplayStringsAsArray();
        void AddDisplayString(int id, string newString);
        void ClearDisplayStrings();
        string GetDisplayStringByID(int id);

        void AddFrequencyCode(ISatelliteChannelFreqCode code);
        void ClearFrequencyCodes();
        int FrequencyCodeCount();
        bool ContainsFrequencyCode(int id);
        /// <summary>
        /// Looks up a code by the same integer id that ContainsFrequencyCode tests.
        /// </summary>
        ISatelliteChannelFreqCode FindFreqCodeByID( int id );

        int DisplayStringCount();
        /// <summary>
        /// Unlike the parameterless and single-id forms above, these overloads take two extra
        /// strings from the caller.
        /// </summary>
        string[] DisplayStringsAsArray(string display999, string custSuffix);
        string GetDisplayStringByID(int id, string display999, string custSuffix);

        bool CustomCodesEnabled();
        void CustomCodesEnabled(bool value);

        // iff the implementing object is derived from IObservable<ICommunicationPlanData> then
        //  this method must notify those views registered for notification (via BeginUpdate).
        void NotifyListeners();
    }
}
