/*
 * Defines communication plan data for two special satellite frequency codes, 248 and 249. Each
 * code has an enable flag, a downlink frequency and an uplink frequency. These values are read and
 * written through paired methods rather than properties. The lookup, display and containment
 * methods all take an ISATCOMFrequencyData argument next to the id.
 */
using System;
using System.Linq;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISATCOMFrequencyData248249 : ICommunicationPlanData
    {
        /// <summary>
        /// Each value uses two overloads with the same name: the form with no parameters reads the
        /// value, and the one-argument form writes it.
        /// </summary>
        bool Code248Enabled();
        void Code248Enabled(bool value);

        double Downlink248();
        void Downlink248(double value);

        double Uplink248();
        void Uplink248(double value);

        bool Code249Enabled();
        void Code249Enabled(bool value);

        double Downlink249();
        void Downlink249(double value);

        double Uplink249();
        void Uplink249(double value);

        bool SpecialCodesDefined();
        /// <summary>
        /// The caller passes in the two display strings; this contract does not store them.
        /// </summary>
        string[] DisplayStringsAsArray(ISATCOMFrequencyData stdData, string display248, string display249);
        string GetDisplayStringByID(ISATCOMFrequencyData stdData, string display248, string display249, int id);
        /// <summary>
        /// The receive and transmit lookups share the same id-plus-ISATCOMFrequencyData signature
        /// as ContainsFrequencyCode.
        /// </summary>
        double FindRxFrequencyByID(ISATCOMFrequencyData stdData, int id);
        double FindTxFrequencyByID(ISATCOMFrequencyData stdData, int id);
        bool ContainsFrequencyCode(ISATCOMFrequencyData stdData, int id);

        // iff the implementing object is derived from IObservable<ICommunicationPlanData> then
        //  this method must notify those views registered for notification (via BeginUpdate).
        void NotifyListeners();
    }
}
