/*
 * The two button combinations available for the man-down and on-demand actions.
 */
namespace TorteMex.PPS.Plugin.RF7800S.GpsAudioReport
{
    public enum PttEnum
    {
        OK_PTT2 = 0,
        PTT1_PTT2 = 1
    }
}
