// The namespace the dialog names (empty, as in the programming library, whose copy a using of another assembly does not see).
namespace TorteMex.PPS.Plugin.RF7800S.DeviceStatus
{
}
