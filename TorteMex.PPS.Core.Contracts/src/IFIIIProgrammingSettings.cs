/*
 * Read-only transfer settings: all and used transfer locations and signing keys, file names, and
 * whether to copy RMDS files, create an MSFF and for which stations, and overwrite files.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IFIIIProgrammingSettings
    {
        bool CopyRMDSFiles { get; }
        string SettingsFileName { get; }
        string[] AllTransferLocations { get; }
        string[] UsedTransferLocations { get; }
        string[] AllSigningKeys { get; }
        string UsedSigningKey { get; }
        string FileName { get; }
        bool CreateMSFF { get; }
        string[] MSFFStationsToInclude { get; }
        bool OverwriteExistingFiles { get; }
    }
}
