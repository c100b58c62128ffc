/*
 * A settable flag saying whether a property is displayed.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IDisplayVisibleAttribute {
        bool DisplayVisible { get; set; }
    }
}
