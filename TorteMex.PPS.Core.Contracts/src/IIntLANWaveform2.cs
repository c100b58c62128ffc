using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // IntLAN Waveform interface.
    // 
	// Implementation within 4.1 is intentionally left abstract for potential separate tertiary 
    // waveform plugins.
    //
    public interface IIntLANWaveform2 : IIntLANWaveform
	{
        //
        // Address type option as integer enumeration.  Cannot be determined by teamkey
        // since 'None' is a valid value.  Waveforms must determine address type at rules
        // run time and create sufficient subobjects.
        //
        int AddressTypeAsInt
        {
            // Because 'None' is a valid value, a default value cannot be read as "not set".
            // Implementations must keep the subobjects consistent when this changes.
            get;
            set;
        }
	}
}
