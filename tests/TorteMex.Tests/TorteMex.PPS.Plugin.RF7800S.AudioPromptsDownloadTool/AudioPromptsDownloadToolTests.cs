/*
 * Exercises the audio prompts download tool: opening its dialog from the tools menu action,
 * turning a folder of generated wave files into download items, sending those items to a radio
 * process started from SprRadio.exe, and the outcome of a download with no radio selected or a
 * refused status request. WaveFolder writes the wave files and StartRadio launches the radio
 * process. The tests read the process's standard output to see what the radio reports it stored.
 * Tests that start a radio stop it in finally blocks through MainWindow.StopRadio, so a failed
 * assertion does not leave its ports taken for the next test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool;
using TorteMex.Tests.SUSPC;
using Xunit;

namespace TorteMex.Tests.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    public class AudioPromptsDownloadToolTests
    {
        [Fact]
        public void ToolsMenuActionOpensTheDownloadDialog()
        {
            // Stays null unless a download dialog is among the open forms when the loop goes idle,
            // so the assertion then fails rather than the test hanging.
            string title = null;
            // Runs when the message loop goes idle while PerformAction shows its dialog: it
            // records the download dialog's caption and closes every open form so PerformAction
            // can return.
            EventHandler closeForms = delegate
            {
                // ToList copies the collection first, because closing a form removes it from
                // Application.OpenForms and would break the enumeration.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // The ?? keeps the first caption found, so later idle passes or other forms do
                    // not overwrite it.
                    title = title ?? (form is AudioPromptsDownloadToolDlg ? form.Text : null);
                    form.Close();
                }
            };
            Application.Idle += closeForms;
            try
            {
                new TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.AudioPromptsDownloadTool().PerformAction();
            }
            finally
            {
                // Unsubscribing in finally stops the handler from closing forms that later tests
                // open.
                Application.Idle -= closeForms;
            }
            Assert.Equal("36017: Audio Files Download", title);
        }

        [Fact]
        public void WaveFilesAreConvertedAndOneLongerThanTheRadioHoldsIsLeftOut()
        {
            // At 16000 samples a second, 11 seconds gives 176000 samples, which is over the
            // 10-second limit named in the expected problem, while 1 second gives 16000 samples
            // and stays within it.
            string folder = WaveFolder(new Dictionary<string, double> { { "7 long.wav", 11 }, { "8 short.wav", 1 } });
            SoundManager soundManager = new SoundManager(folder);
            // Conversion has to come before CreateDownloadItems, which builds items from the
            // converted files and adds a line to problems for each file it leaves out.
            soundManager.ConvertAllWaveFiles();
            List<string> problems = new List<string>();

            List<IDownloadItem> items = AudioPromptsDownloadToolDlg.CreateDownloadItems(soundManager, problems);

            // Of the two files only the 1-second one becomes an item, and the long one shows up
            // only as the single problem line.
            Assert.Single(items);
            Assert.Contains("7 long.wav has a duration that exceeds 10 seconds", Assert.Single(problems));
            // Removes the converted files; this test does not delete the wave folder itself.
            soundManager.DeleteTempSoundFiles();
        }

        [Fact]
        public void FoundRadioSignsInTakesTheConvertedPromptAndIsFoundAgainAfterItsRestart()
        {
            List<string> output = new List<string>();
            RadioManager radioManager = RadioManager.GetInstance();
            // Answers the manager's sign-in request with the password that StartRadio passes to
            // the radio process.
            EventHandler<AuthenticationRequestEventArgs> signIn = (sender, e) => e.Radio.Authenticate(string.Empty, "secret");
            // The first of the two ports is the host control port that later picks this radio out
            // of the connected ones.
            using (Process device = StartRadio("151515", "/dev/ttyS72,/dev/ttyS73"))
            {
                try
                {
                    // Reading the announcement line first ensures the process is up before the
                    // manager scans for radios.
                    Assert.StartsWith("SprRadio 151515", device.StandardOutput.ReadLine());
                    // A background thread drains the remaining output into the list under a lock,
                    // so the pipe does not fill up and the test can search lines while the radio
                    // runs; as a background thread it does not keep the test process alive.
                    new Thread(() => { for (string line; (line = device.StandardOutput.ReadLine()) != null; ) { lock (output) { output.Add(line); } } }) { IsBackground = true }.Start();
                    SoundManager soundManager = new SoundManager(WaveFolder(new Dictionary<string, double> { { "5 ready.wav", 1 } }));
                    soundManager.ConvertAllWaveFiles();
                    List<IDownloadItem> items = AudioPromptsDownloadToolDlg.CreateDownloadItems(soundManager, new List<string>());

                    // Subscribed before Initialize, so the scan can sign the radio in as it finds
                    // it, which Authenticated then checks.
                    radioManager.AuthenticationRequest += signIn;
                    radioManager.Initialize(IntPtr.Zero);
                    // Another radio stand-in running on this machine is found too; only this one is selected.
                    SPRRadio radio = radioManager.ConnectedRadios.Single(r => r.HostControlPortName == "/dev/ttyS72");
                    Assert.True(radio.Authenticated);
                    radio.Selected = true;
                    // Completion is observed through DownloadComplete rather than through the
                    // callback, whose methods do nothing.
                    DataDownloader downloader = new DataDownloader(items, new Callback());
                    // A ManualResetEvent stays set once signaled, so a completion that happens
                    // before WaitOne is not missed.
                    ManualResetEvent complete = new ManualResetEvent(false);
                    downloader.DownloadComplete += delegate { complete.Set(); };
                    downloader.TransferItemsToRadio();

                    // After the download the radio restarts; no device message tells of it here, so it is looked for again.
                    Assert.True(SpinWait.SpinUntil(() => { lock (output) { return output.Any(line => line.Contains("RST")); } }, 30000));
                    // A short pause after the reset line gives the restarted radio time before the
                    // rescan looks for it.
                    Thread.Sleep(1000);
                    // The wait for completion comes only after this rescan has looked for the
                    // restarted radio.
                    radioManager.Rescan();
                    Assert.True(complete.WaitOne(30000));
                    lock (output)
                    {
                        Assert.Contains(output, line => line.Contains("sound 5 stored"));
                    }
                }
                finally
                {
                    // The nested try/finally stops the radio process even if Shutdown throws.
                    try
                    {
                        // Removes the handler from the manager that GetInstance returns, so later
                        // tests do not sign in through it.
                        radioManager.AuthenticationRequest -= signIn;
                        radioManager.Shutdown();
                    }
                    finally
                    {
                        // Its ports and registry entries go with it: the next test's scan does not find a radio going away.
                        MainWindow.StopRadio(device, "/dev/ttyS72");
                    }
                }
            }
        }

        [Fact]
        public void ADownloadStartedWithNoRadioSelectedEnds()
        {
            // Clears Selected on every radio the manager already lists, including any left over
            // from earlier tests.
            foreach (SPRRadio radio in RadioManager.GetInstance().ConnectedRadios)
            {
                radio.Selected = false;
            }
            // The item list is empty, since the test needs the transfer only to start and then
            // stop.
            DataDownloader downloader = new DataDownloader(new List<IDownloadItem>(), new Callback());
            try
            {
                downloader.TransferItemsToRadio();
                // Else the dialog can neither start another download nor be closed.
                Assert.True(SpinWait.SpinUntil(() => !downloader.Transferring, 10000));
            }
            finally
            {
                // Disposed in finally even when the wait times out.
                downloader.Dispose();
            }
        }

        [Fact]
        public void ARadioThatRefusesAStatusRequestGivesTheStatusErrorWithItsPort()
        {
            // A serial and port pair different from the other radio test keeps the two radios
            // apart.
            using (Process device = StartRadio("151516", "/dev/ttyS76,/dev/ttyS77"))
            {
                try
                {
                    Assert.StartsWith("SprRadio 151516", device.StandardOutput.ReadLine());
                    // Connected directly rather than through RadioManager, so no sign-in request
                    // is answered and the radio stays unauthenticated.
                    SPRRadio radio = new SPRRadio();
                    Assert.True(radio.Connect("/dev/ttyS76", "/dev/ttyS77"));
                    // Not signed in, the radio refuses; the RadioException is what closing the tool catches.
                    RadioException refused = Assert.Throws<RadioException>(() => radio.AsyncStatus(false));
                    // The message starts with the status error number and names the host control
                    // port.
                    Assert.StartsWith("36004: Retrieving SFS files from /dev/ttyS76.", refused.Message);
                    radio.Disconnect();
                }
                finally
                {
                    MainWindow.StopRadio(device, "/dev/ttyS76");
                }
            }
        }

        // The radio stand-in (stubs/SprRadio) on the given ports: its output tells what it holds.
        private static Process StartRadio(string serial, string ports)
        {
            // Runs SprRadio.exe from the test output folder under mono, with its path quoted in
            // case it contains spaces, and with the same password the sign-in handler sends.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SprRadio.exe") +
                "\" --password secret --serial " + serial + " --ports " + ports);
            // UseShellExecute must be false for standard output to be redirected.
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            return Process.Start(startInfo);
        }

        // A folder of 16 kHz mono 16-bit wave files of the given lengths in seconds.
        private static string WaveFolder(Dictionary<string, double> waves)
        {
            // A random folder name keeps separate runs from sharing or overwriting files.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            foreach (KeyValuePair<string, double> wave in waves)
            {
                // Seconds times 16000 samples a second, truncated to a whole number; for example,
                // 1 second gives 16000 samples.
                int samples = (int)(wave.Value * 16000);
                using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(folder, wave.Key))))
                {
                    // The RIFF size is the 36 header bytes that follow it plus 2 bytes per sample;
                    // for 1 second that is 36 + 32000 = 32036.
                    writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples * 2); writer.Write("WAVEfmt ".ToCharArray());
                    // The fmt chunk is 16 bytes long and declares PCM format 1, one channel, 16000
                    // Hz and a byte rate of 16000 × 2 = 32000.
                    writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(16000); writer.Write(32000);
                    // Block align 2 and 16 bits per sample, followed by a data chunk of samples ×
                    // 2 bytes.
                    writer.Write((short)2); writer.Write((short)16); writer.Write("data".ToCharArray()); writer.Write(samples * 2);
                    for (int i = 0; i < samples; i++)
                    {
                        // A 440 Hz sine at amplitude 8000, which stays inside the 16-bit sample
                        // range.
                        writer.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 16000)));
                    }
                }
            }
            return folder;
        }

        /// <summary>
        /// Every method does nothing, so these tests watch DownloadComplete and Transferring
        /// instead.
        /// </summary>
        private class Callback : IDataDownloaderCallback
        {
            public DataDownloader DownloadManager { get; set; }
            public void ShowMessage(string errorMessage) { }
            public void HandleRadioException(RadioException radioException, SPRRadio theRadio) { }
            public void OnWaitStateEntered(string status) { }
            public void OnTransferringStateEntered(string hostControlPortName, string status) { }
            public void OnCompletedStateEntered(string hostControlPortName, string status) { }
            public void OnSuccessStateEntered(string hostControlPortName, string status) { }
            public void OnCancelStateEntered(string status, string details) { }
            public void OnErrorStateEntered(string hostControlPortName, string status, string details) { }
            public void InitializeReconnection(string message) { }
        }
    }
}
