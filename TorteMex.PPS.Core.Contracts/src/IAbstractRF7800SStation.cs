namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Specifies the API through which this station handles the adding and removing of
    /// ITEK keys from its IRF7800SWaveformStationFeature.
    /// </summary>
    public interface IAbstractRF7800SStation
    {
        /// <summary>
        /// Called after an ITEKKey has been added to this station's IRF7800SWaveformStationFeature
        /// </summary>
        /// <param name="key">the new key</param>
        void KeyAdded(TorteMex.PPS.CPA.Contracts.ITEK key);

        /// <summary>
        /// Called after an ITEKKey has been removed from this station's IRF7800SWaveformStationFeature
        /// </summary>
        /// <param name="key">the removed key</param>
        void KeyRemoved(TorteMex.PPS.CPA.Contracts.ITEK key);
    }
}
