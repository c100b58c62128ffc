using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IPSecAdvancedConfiguration
    /// </summary>
    public interface IIPSecAdvancedConfiguration : IConfiguration<IIPSecWAdvancedStationFeature>
    {
        /// <summary>
        /// PEP Table V2
        /// </summary>
        IPEPTableV2IPSec PEPTable { get; }

        /// <summary>
        /// SAD Table V2 (Security Association Database))
        /// </summary>
        ISADTableV2IPSec SADTable { get; }

        /// <summary>
        /// SPD Table V2 (Security Policy Database)
        /// </summary>
        ISPDTableV2IPSec SPDTable { get; }

        /// <summary>
        /// Platform Services (to read the MissionPlan directly from the service level).
        /// </summary>
        IPlatformServiceResolver PlatformServices { set; }
    }
}
