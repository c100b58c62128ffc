/*
 * Methods a firmware updater calls back into its host for approval, version lookup, reset and
 * progress notices.
 */
namespace TorteMex.SUS.Firmware
{
    public interface IFirmwareUpdaterCallback
    {
        bool OkToProceedWithDownload(FirmwareInfo info);
        /// <summary>
        /// Returns its result through the ref argument.
        /// </summary>
        bool GetFirmwareInfo(int majorVersion, int minorVersion, ref FirmwareInfo firmwareInfo);
        bool PerformReset();
        void DownloadStarting();
        void RadioListUpdated(Radio.RadioListUpdateEventArgs e);
    }
}
