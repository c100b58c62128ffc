// The namespace that Delegates.cs names; the battery event args it takes stand in BatteryLevelMonitor.cs.
namespace TorteMex.PPS.Plugin.RF7800S.Entities.Battery
{
}
