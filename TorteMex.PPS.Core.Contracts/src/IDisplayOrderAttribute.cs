/*
 * A read-only integer giving a property's display order.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IDisplayOrderAttribute {
        int DisplayOrder { get; }
    }
}
