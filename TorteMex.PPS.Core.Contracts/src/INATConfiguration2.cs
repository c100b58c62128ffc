namespace TorteMex.PPS.Core.Contracts
{
    //
    // Station NAT configuration interface.  Includes eligibility and obligatory
    // booleanEnable as properties.
    //
    public interface INATConfiguration2 : INATConfiguration
	{
        //
        // Station capabilities
        //
        bool ConfigureNAT { get; }

        //
        // The 'booleanEnable' field has been made obsolete in favor of using
        // PublicInterface.None to indicate whether NAT should be configured.
        //
        PublicInterfaceOptions PublicInterface { get; }
	}
}
