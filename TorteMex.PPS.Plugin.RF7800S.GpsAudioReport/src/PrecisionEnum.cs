/*
 * Report precision choices, ordered from coarsest to finest.
 */
namespace TorteMex.PPS.Plugin.RF7800S.GpsAudioReport
{
    public enum PrecisionEnum
    {
        _100 = 0,		//10 sec
        _10 = 1,		//1 sec
        _1 = 2,			//0.1 sec
    }
}
