/*
 * Declares the callbacks that deliver battery level readings and battery level errors.
 */
using TorteMex.PPS.Plugin.RF7800S.Entities.Battery;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{    
    public delegate void BatteryLevelEventHandler(BatteryLevelEventArgs eventArgs);
    public delegate void BatteryLevelErrorEventHandler(BatteryLevelErrorEventArgs eventArgs);
}
