/*
 * A RAP station with a settable radio ID and IP address and integer type codes. It can take its
 * name from a network name, reset its radio ID and return its RAPs info.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICWRRAP : IStation {
        int RadioID { get; set; }
        IIPAddress IPAddress { get; set; }
        int RAPTypeAsInt { get; }
        int StationTypeAsInt { get; }

        void SetRAPName(string networkName);
        void ResetRadioID();
        ICWRRAPs GetRAPStationInfo();
    }
}
