// The namespace ProgrammingEngine names in its usings; it holds no type of this library.
namespace TorteMex.PPS.Plugin.RF7800S.DeviceStatus
{
}
