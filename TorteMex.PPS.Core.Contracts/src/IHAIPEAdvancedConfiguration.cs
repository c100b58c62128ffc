using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// HAIPE Advanced Configuration Contract.  
    /// <verified>[1.0.1.5]</verified>
    /// </summary> 
    public interface IHAIPEAdvancedConfiguration : IConfiguration<IHAIPEStationFeature>
    {
        /// <summary>
        /// PEP Table Instance
        /// </summary>
        IPEPTableV2 PEPTable { get; }

        /// <summary>
        /// SPD Table Instance
        /// </summary>
        ISPDTableV2 SPDTable { get; }

        /// <summary>
        /// SAD Table Instance
        /// </summary>
        ISADTableV2 SADTable { get; }
    }
}
