/*
 * A settable string holding a property's display value.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IDisplayValueAttribute {
        string DisplayValue { get; set; }
    }
}
