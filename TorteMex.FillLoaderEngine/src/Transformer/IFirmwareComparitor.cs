/*
 * Contract choosing the closest or newest firmware version from candidate strings.
 */
namespace TorteMex.FillLoaderEngine.Transformer
{
    public interface IFirmwareComparitor
    {
        string GetClosestFirmwareVersion(string target, string[] sources);

        string GetNewestFirmwareVersion(string[] sources);
    }
}
