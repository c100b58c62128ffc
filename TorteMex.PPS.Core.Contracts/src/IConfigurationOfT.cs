/*
 * A configuration whose Parent is typed as T, not object.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IConfiguration<T> : IConfiguration {
        T Parent { get; }
    }
}
