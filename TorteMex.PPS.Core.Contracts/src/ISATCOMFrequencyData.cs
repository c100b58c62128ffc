using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface Describing a SATCOM Frequency Data Feature
    /// </summary>
    public interface ISATCOMFrequencyData : ICommunicationPlanData
    {
        /// <summary>
        /// Returns all display strings held by the feature as an array
        /// </summary>
        string[] DisplayStringsAsArray();

        /// <summary>
        /// Adds a display string to the feature
        /// </summary>
        /// <param name="id">the id of the string</param>
        /// <param name="newString">the string</param>
        void AddDisplayString(int id, string newString);

        /// <summary>
        /// Clear the display strings
        /// </summary>
        void ClearDisplayStrings();

        /// <summary>
        /// Returns the display string by ID
        /// </summary>
        /// <param name="id">the id of the string</param>
        /// <returns>the display string</returns>
        string GetDisplayStringByID(int id);

        /// <summary>
        /// Adds a freqency code to the feature
        /// </summary>
        /// <param name="code">the code to be added.</param>
        void AddFrequencyCode(ISatelliteChannelFreqCode code);

        /// <summary>
        /// Clears all frequency codes
        /// </summary>
        void ClearFrequencyCodes();

        /// <summary>
        /// Returns the number of frequency codes
        /// </summary>
        int FrequencyCodeCount();

        /// <summary>
        /// Wether or not this feature supports the id given
        /// </summary>
        /// <param name="id">the id of the frequency code</param>
        /// <returns>if the feature supports this id</returns>
        bool ContainsFrequencyCode(int id);

        /// <summary>
        /// Returns the frequency code that is requested by ID.
        /// </summary>
        /// <param name="id">the id of the frequency code.</param>
        /// <returns>The frequency code with the given id.</returns>
        ISatelliteChannelFreqCode FindFreqCodeByID(int id);

        /// <summary>
        /// Returns the number of display strings
        /// </summary>
        int DisplayStringCount();

        /// <summary>
        /// Notify listeners that the datastore has changed (used for rule updates).
        /// </summary>
        void NotifyListeners();
    }
}
