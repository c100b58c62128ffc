using System;

namespace TorteMex.SUS.Interfaces.Status
{
    /// <summary>
    /// Handles firmware download progress reports
    /// sent by the radio.
    /// </summary>
    public class RadioFirmwareDownloadEventArgs : EventArgs
    {
        /// <summary>
        /// The results of the request
        /// </summary>
        string progressResponse;
        /// <summary>
        /// The results of the request
        /// </summary>
        public string ProgressResponse
        {
            // Returned as given to the constructor; it may be null or empty, so consumers should
            // check before parsing.
            get { return progressResponse; }
        }
        /// <summary>
        /// What type of firmware download message is this?
        /// </summary>
        private ProgressReportType progressType = ProgressReportType.Unknown;
        /// <summary>
        /// Gets the type of firmware download message this is.
        /// </summary>
        public ProgressReportType ProgressType
        {
            // Unknown is only the field's starting value; the constructor always overwrites it, so
            // Unknown appears only if the sender passes it.
            get { return progressType; }
        }
        /// <summary>
        /// Main constructor for data
        /// </summary>
        /// <param name="progressResponse">The downloaded data</param>
        /// <param name="progressType">What type of progress report this is</param>
        public RadioFirmwareDownloadEventArgs(string progressResponse, ProgressReportType progressType)
        {
            // No validation is done; the response text and its type are taken as the sender
            // reports them.
            this.progressResponse = progressResponse;
            this.progressType = progressType;
        }
    }
}
