/*
 * A station feature holding local and repeater assets and settable origin and control registration
 * frequencies. BuildNames and PopulateControlRegistrationFrequencies are the operations that fill
 * in names and frequencies.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICWRRAPs : IAbstractStationFeature2 {
        void BuildNames();
        double OriginFrequency { get; set; }
        double ControlRegistrationFrequency { get; set; }
        void PopulateControlRegistrationFrequencies();

        ICWRRAPAsset LocalAsset { get; }
        ICWRRAPAsset RepeaterAsset { get; }
    }
}
