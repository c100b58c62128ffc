/*
 * Exposes a settable minimum, maximum and default network phone extension, plus a method returning
 * one available extension.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface ICTIEnabledWaveform {
        int MinNetworkPhoneExtension { get; set; }
        int MaxNetworkPhoneExtension { get; set; }
        int DefaultNetworkPhoneExtension { get; set; }

        int GetAvailableNetworkPhoneExtension();
    }
}
