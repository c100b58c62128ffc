/*
 * Layered channel contracts: each numbered version extends the last, adding bandwidth and XML
 * import, then shifted frequencies and a band range, then a restricted flag.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
	public interface IChannel:IExportableToXml
	{
        int Number { get;}
        double RxFrequency{get;}
        double TxFrequency{get;}
        bool RxOnly{get;}
        string ModulationType{get;}
        string AGCSpeed{get;}
        bool SSBScan{get;}
        bool EnableHail { get;}
        int HailKey { get;}
    }

    public interface IChannel2 : IChannel, IImportableFromXML {
        string MaxBandwidth { get; }
        int MaxBandwidthAsInt { get; }
        bool IsNarrowband { get; }
    }

    public interface IChannel3 : IChannel2 {
        double RxFrequencyShifted { get; }
        double TxFrequencyShifted { get; }
        /// <summary>
        /// Both bounds come back through out parameters, which an implementation must assign before
        /// it returns.
        /// </summary>
        void GetBandRange(out double minFreq, out double maxFreq);
    }

    public interface IChannel4 : IChannel3 {
        bool Restricted { get; }
    }

}
