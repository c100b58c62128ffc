// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;

namespace TorteMex.PPS.CPA.Contracts
{
    public enum TEKType
    {
        AES128, AES256, AES_256, AVS, CCEP_3DES, CITADEL128, CITADEL256, CitadelI, CitadelI_II, Datotek, TYPE2_AES, TYPE2_DES
    }
}
