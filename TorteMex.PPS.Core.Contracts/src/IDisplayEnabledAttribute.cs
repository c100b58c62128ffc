/*
 * A settable flag saying whether a displayed property is enabled.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IDisplayEnabledAttribute {
        bool DisplayEnabled { get; set; }
    }
}
