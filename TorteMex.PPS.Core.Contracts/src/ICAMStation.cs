/*
 * Adds to the abstract station two read-only flags for Citadel 128 and 256 CAM support.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICAMStation : IAbstractStation {

        bool IsCitadel128CAMSupported { get; }
        bool IsCitadel256CAMSupported { get; }
    }
}
