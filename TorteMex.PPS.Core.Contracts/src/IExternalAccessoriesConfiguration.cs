/*
 * Read-only flags for two accessories; the second version adds a settable flag to invert
 * frequencies.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IExternalAccessoriesConfiguration
    {
        bool OnekWPA { get;}
        bool RF_2601_Coupler { get;}
    }

    public interface IExternalAccessoriesConfiguration2 : IExternalAccessoriesConfiguration {
        bool InvertFrequencies { get; set; }
    }
}
