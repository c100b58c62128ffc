/*
 * Tests how DataDownloader moves through its states. Callback records each state it is told of, so
 * the tests can compare the exact order. One test transfers with no current radio and expects the
 * item's error state; the other blocks an item until the transfer is cancelled, and checks that
 * the error is reported once and that the downloader can still be joined and disposed.
 */
using System.Collections.Generic;
using System.Threading;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.Status;
using TorteMex.SUS.Radio;
using Xunit;

namespace TorteMex.Tests.SUS.DownloadItems
{
    public class DataDownloaderTests
    {
        /// <summary>
        /// Only the messages, radio errors and state changes are recorded; progress and firmware
        /// events are ignored.
        /// </summary>
        internal class Callback : IDataDownloaderCallback
        {
            public readonly List<string> States = new List<string>();
            /// <summary>
            /// The downloader sets this itself when it is built and clears it on Dispose, as the
            /// first test checks.
            /// </summary>
            public DataDownloader DownloadManager { get; set; }
            public void ShowMessage(string errorMessage) { States.Add("message " + errorMessage); }
            public void HandleRadioException(RadioException radioException, SPRRadio theRadio) { States.Add("radio exception"); }
            public void SetProgress(ProgressReportType progressType) { }
            public void OnWaitStateEntered(string status) { States.Add("wait"); }
            public void OnTransferringStateEntered(string status) { States.Add("transferring " + status); }
            public void OnCompletedStateEntered(string status) { States.Add("completed"); }
            public void OnSuccessStateEntered(string status) { States.Add("success " + status); }
            public void OnErrorStateEntered(string status, string details) { States.Add("error " + status); }
            public void InitializeFirmwareList(string message) { }
            public void RadioFirmwareDownloadUpdate(object sender, RadioFirmwareDownloadEventArgs e) { }
        }

        [Fact]
        public void TransferWithNoRadioEndsInTheFailedItemsErrorState()
        {
            Callback callback = new Callback();
            CheckDownloadItem check = new CheckDownloadItem();
            DataDownloader downloader = new DataDownloader(new List<IDownloadItem> { check }, callback);
            Assert.Same(downloader, callback.DownloadManager);
            ManualResetEvent complete = new ManualResetEvent(false);
            // TransferComplete fires on another thread, so the test waits for it on an event with
            // a ten-second limit.
            downloader.TransferComplete += delegate { complete.Set(); };

            // The radio manager has no radio yet, which is what sends the transfer into its error
            // path.
            Assert.Null(RadioManager.GetInstance().CurrentRadio);
            downloader.TransferItemsToRadio();
            Assert.True(complete.WaitOne(10000));

            // The status and error entries use the item's own labels.
            Assert.Equal(new[] { "wait", "transferring " + check.StatusLabel, "error " + check.FailureLabel }, callback.States);
            Assert.False(downloader.Transferring);
            downloader.Dispose();
            Assert.Null(callback.DownloadManager);
        }

        // An item that runs until its transfer is aborted.
        private class EndlessItem : IDownloadItem
        {
            public readonly ManualResetEvent Started = new ManualResetEvent(false);
            /// <summary>
            /// Holds the thread that ran the transfer, so the test can wait for that thread to end
            /// after cancelling.
            /// </summary>
            public Thread Worker;
            public string SuccessLabel { get { return "sent"; } }
            public string FailureLabel { get { return "not sent"; } }
            public string StatusLabel { get { return "sending"; } }
            /// <summary>
            /// The transfer never returns by itself; Started tells the test that the worker is
            /// inside it.
            /// </summary>
            public void PerformTransfer(SPRRadio radio) { Worker = Thread.CurrentThread; Started.Set(); Thread.Sleep(Timeout.Infinite); }
            public void Dispose() { }
        }

        [Fact]
        public void CancelledTransferReportsItsErrorOnceAndCanStillBeJoined()
        {
            Callback callback = new Callback();
            EndlessItem item = new EndlessItem();
            DataDownloader downloader = new DataDownloader(new List<IDownloadItem> { item }, callback);
            try
            {
                downloader.TransferItemsToRadio();
                Assert.True(item.Started.WaitOne(10000));

                downloader.CancelTransfer("cancelled");
                // JoinOnTransfer still returns after a cancel, and the worker thread itself ends
                // within ten seconds.
                downloader.JoinOnTransfer();
                Assert.True(item.Worker.Join(10000));

                // Cancelling reports the item's failure label exactly once, with no further error
                // entry.
                Assert.Equal(new[] { "wait", "transferring sending", "error not sent" }, callback.States);
                Assert.False(downloader.Transferring);
            }
            finally
            {
                // Dispose runs in finally so that the downloader is disposed even when an assert
                // fails.
                downloader.Dispose();
            }
        }
    }
}
