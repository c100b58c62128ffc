/*
 * Exposes one read-only IHopsetManager through which hopset data is reached.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IGlobalHopsetData
    {
        IHopsetManager HopsetManager { get; }

    }
}
