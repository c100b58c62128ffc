namespace TorteMex.PPS.Core.Contracts
{
    //
    // OSPF version 4 configuration interface.
    //
    public interface IOSPFConfiguration2 : IOSPFConfiguration, IConfiguration5
	{
        // OSPF configuration boolean indicating whether the station should be configured for OSPF
        // (documentation; string description)
        bool ConfigureOSPF { get; }
	}
}
