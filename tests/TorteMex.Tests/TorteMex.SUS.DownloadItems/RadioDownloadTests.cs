/*
 * Runs one end-to-end download against a SprRadio process. RadioManager finds the radio and signs
 * it in through its AuthenticationRequest event, and FirmwareUpdater reads the radio's firmware
 * version. DataDownloader then sends a fixed list of items and signals TransferComplete when it is
 * done. The test shares the RadioManager singleton, so it runs in the "SUS singletons" collection.
 * It ends by disconnecting the radio, which clears CurrentRadio.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Firmware;
using TorteMex.SUS.Radio;
using Xunit;

namespace TorteMex.Tests.SUS.DownloadItems
{
    [Collection("SUS singletons")]
    public class RadioDownloadTests
    {
        [Fact]
        public void DetectedRadioSignsInTakesFillRoleAndSoundAndReportsItsFirmware()
        {
            // The radio stand-in (stubs/SprRadio); on firmware 07.05.01 fills are sent signed.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SprRadio.exe") +
                "\" --password secret --serial 434343 --firmware 07.05.01 --ports /dev/ttyS94,/dev/ttyS95");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            using (Process device = Process.Start(startInfo))
            {
                try
                {
                    // ReadLine blocks until SprRadio prints its first line, so its ports exist
                    // before RadioManager looks for radios.
                    Assert.StartsWith("SprRadio 434343", device.StandardOutput.ReadLine());

                    RadioManager radioManager = RadioManager.GetInstance();
                    // The handler answers every sign-in request with the password SprRadio was
                    // started with. It is attached before Initialize so that the sign-in asserted
                    // right after gets its answer.
                    radioManager.AuthenticationRequest += (sender, e) => e.Radio.Authenticate(string.Empty, "secret");
                    radioManager.Initialize(IntPtr.Zero);
                    // RadioManager takes the first radio it finds: another radio stand-in left running on
                    // this machine can come first.
                    SPRRadio radio = radioManager.CurrentRadio;
                    Assert.Equal("/dev/ttyS94", radio.HostControlPortName);
                    Assert.True(radio.Authenticated && radioManager.RadiosValid);

                    FirmwareUpdater firmwareUpdater = new FirmwareUpdater(null, null);
                    firmwareUpdater.LoadRadioFirmware();
                    // The version is read from the running radio, so it must match the --firmware
                    // argument given to SprRadio.
                    Assert.Equal("07.05.01", firmwareUpdater.RadioFirmwareInfo.Version);
                    firmwareUpdater.Dispose();

                    XmlDocument fill = new XmlDocument();
                    fill.LoadXml("<fill><net name=\"Alpha\" /></fill>");
                    XmlDocument role = new XmlDocument();
                    role.LoadXml("<role><id name=\"R7\" /><echelon id=\"E1\" /><config-id name=\"C2\" /></role>");
                    List<IDownloadItem> items = new List<IDownloadItem> { new AsyncStatusOffItem(), new FillDownloadItem(fill),
                        new RoleDownloadItem(role), new CheckDownloadItem(), new SoundsDownloadItem(new byte[] { 1, 2, 3, 4 }, 3) };
                    DataDownloaderTests.Callback callback = new DataDownloaderTests.Callback();
                    DataDownloader downloader = new DataDownloader(items, callback);
                    ManualResetEvent complete = new ManualResetEvent(false);
                    downloader.TransferComplete += delegate { complete.Set(); };
                    downloader.TransferItemsToRadio();
                    // WaitOne returns false after 60 s without TransferComplete, so a stalled
                    // transfer fails the test instead of hanging it.
                    Assert.True(complete.WaitOne(60000));
                    // Only the last state the callback recorded is checked: a transfer that ends
                    // in any state other than "completed" fails here.
                    Assert.Equal("completed", callback.States[callback.States.Count - 1]);
                    downloader.Dispose();

                    // Reading the fill back from the radio shows that the FillDownloadItem's net
                    // reached it.
                    Assert.Contains("name=\"Alpha\"", radio.GetFill().OuterXml);
                    radio.Disconnect();
                    Assert.Null(radioManager.CurrentRadio);
                }
                finally
                {
                    // Killing SprRadio in finally frees its ports even when an assert throws.
                    device.Kill();
                }
            }
        }
    }
}
