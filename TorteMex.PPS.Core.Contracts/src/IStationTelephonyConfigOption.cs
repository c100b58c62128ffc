/*
 * A default station configuration option that holds a starting phone number string, with an event
 * for changes to that number.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IStationTelephonyConfigOption : IDefaultStationConfigurationOption
    {
        event StartingPhoneNumberChangedEventHandler StartingPhoneNumberChanged;
        string StartingStationPhoneNumber
        {
            get;
            set;
        }
    }
}
