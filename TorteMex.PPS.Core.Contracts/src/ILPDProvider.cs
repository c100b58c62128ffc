namespace TorteMex.PPS.Core.Contracts
{
    //
    // Provides whether a given accessory/component has the LPD feature enabled
    //
    public interface ILPDProvider
    {
        /// <summary>
        /// Reports whether the LPD feature is on for this component.
        /// </summary>
        bool LPDFeatureEnabled { get; }
    }
}
