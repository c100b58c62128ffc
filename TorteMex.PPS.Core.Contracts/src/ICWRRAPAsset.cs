/*
 * A configuration that also validates, carrying a settable name and a double frequency.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICWRRAPAsset : IConfiguration4, IValidator {
        string Name { get; set; }
        double Frequency { get; set; }
    }
}
