using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Network Synch interface.  Used by IP TDMA waveform and ETHSect2 plugin (local to Ike) to perform network synchronization
    // between the IP TDMA waveform and the ETHSect2 plugin net switch.
    //
    public interface INetSwitchTDMASynch
    {
        //
        // This interface method allows an Ethernet Switch to check and correct the network switch setting configured in its private state
        // (isInitialized called from within this method but was omitted from this interface).
        // The return value is a list of incorrect network switch settings for which notifications are to be created.  In this case it is
        // a list of "pairs" representing the network name first "string" paired with the switch ID "string".
        //
        List<string[]> CheckNetSwitchesAgainstTDMA(string netName, string tdma, bool fix);
    }
}
