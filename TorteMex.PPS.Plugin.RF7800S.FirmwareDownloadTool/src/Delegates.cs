using System;

namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    /// <summary>
    /// Handlers of the firmware loaders' and the download manager's events; like the battery level
    /// events of the radio library, they take only the event args.
    /// </summary>
    public delegate void FWLoadProgressEventHandler(FWLoadProgressEventArgs eventArgs);
    public delegate void FWLoadErrorEventHandler(FWLoadErrorEventArgs eventArgs);
    public delegate void FWLoadCanceledEventHandler(FWLoadCanceledEventArgs eventArgs);
    public delegate void FWLoadCompletedEventHandler(FWLoadCompletedEventArgs eventArgs);
    public delegate void FWLoadCanBeCanceledEventHandler(FWLoadCanBeCanceledEventArgs eventArgs);
    public delegate void AllDownloadsFinishedHandler();
}
