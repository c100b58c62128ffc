using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IFrequencyCodeManager represents the inteface to the various methods one could use to determine the best course of action
    /// to use while dealing with frequency codes.
    /// </summary>
    public interface IFrequencyCodeManager
    {
        /// <summary>
        /// CustomCodesInUse
        /// </summary>
        /// <param name="network"></param>
        /// <returns></returns>
        bool CustomCodesInUse(INetwork network);

        /// <summary>
        /// CustomCodesInUse
        /// </summary>
        /// <returns></returns>
        bool CustomCodesInUse();

        /// <summary>
        /// CustomCodesRequested
        /// </summary>
        /// <returns></returns>
        bool CustomCodesRequested();

        /// <summary>
        /// FrequencyDataChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FrequencyDataChanged(object sender, EventArgs e);

        /// <summary>
        /// GetDisplayStringFromID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        string GetDisplayStringFromID(int id);

        /// <summary>
        /// GetDisplayStrings
        /// </summary>
        /// <returns></returns>
        string[] GetDisplayStrings();

        /// <summary>
        /// GetIDFromDisplayString
        /// </summary>
        /// <param name="userSelection"></param>
        /// <returns></returns>
        int GetIDFromDisplayString(string userSelection);

        /// <summary>
        /// GetRxFrequency
        /// </summary>
        /// <param name="userSelection"></param>
        /// <returns></returns>
        double GetRxFrequency(string userSelection);

        /// <summary>
        /// GetTxFrequency
        /// </summary>
        /// <param name="userSelection"></param>
        /// <returns></returns>
        double GetTxFrequency(string userSelection);

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="platformServices"></param>
        void Initialize(IPlatformServiceResolver platformServices);

        /// <summary>
        /// IsFrequencyCodeDefined
        /// </summary>
        /// <param name="userSelection"></param>
        /// <returns></returns>
        bool IsFrequencyCodeDefined(string userSelection);

        /// <summary>
        /// IsFrequencyCodeDefined
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool IsFrequencyCodeDefined(int id);

        /// <summary>
        /// forDama selects the rule used for DAMA use, so the same code may be classified
        /// differently with and without it.
        /// </summary>
        bool IsNarrowBand(string displayString, bool forDama);

        /// <summary>
        /// IsNarrowBand
        /// </summary>
        /// <param name="displayString"></param>
        /// <returns></returns>
        bool IsNarrowBand(string displayString);

        /// <summary>
        /// IsNarrowBand
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool IsNarrowBand(int id);

        /// <summary>
        /// IsNarrowBand
        /// </summary>
        /// <param name="id"></param>
        /// <param name="forDama"></param>
        /// <returns></returns>
        bool IsNarrowBand(int id, bool forDama);

        /// <summary>
        /// IsRxOnly
        /// </summary>
        /// <param name="userSelection"></param>
        /// <returns></returns>
        bool IsRxOnly(string userSelection);

        /// <summary>
        /// IsWideBand
        /// </summary>
        /// <param name="displayString"></param>
        /// <returns></returns>
        bool IsWideBand(string displayString);

        /// <summary>
        /// IsWideBand
        /// </summary>
        /// <param name="displayString"></param>
        /// <param name="forDama"></param>
        /// <returns></returns>
        bool IsWideBand(string displayString, bool forDama);

        /// <summary>
        /// IsWideBand
        /// </summary>
        /// <param name="id"></param>
        /// <param name="forDama"></param>
        /// <returns></returns>
        bool IsWideBand(int id, bool forDama);

        /// <summary>
        /// IsWideBand
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool IsWideBand(int id);

        /// <summary>
        /// Services
        /// </summary>
        IPlatformServiceResolver Services { set;}
    }
}
