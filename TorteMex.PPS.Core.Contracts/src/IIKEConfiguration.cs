/*
 * An IConfiguration<IHAIPEStationFeature> holding a settable IKE timeout and a maximum retry count
 * as integers.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IIKEConfiguration : IConfiguration<IHAIPEStationFeature>
    {
        int IKETimeout { get; set; }
        int IKEMaxRetries { get; set; }
    }
}
