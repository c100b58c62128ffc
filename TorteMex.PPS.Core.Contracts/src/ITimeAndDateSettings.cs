/*
 * The date format as an integer, and the UTC offset split into hours, minutes and seconds.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITimeAndDateSettings
    {       
        int DateFormatAsInt { get; }
        int UTCHourOffset { get; }
        int UTCMinuteOffset { get; }
        int UTCSecondOffset { get; }
    }
}
