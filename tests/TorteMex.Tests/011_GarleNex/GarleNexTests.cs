/*
 * Exercises the GarleNex SA plug-in end to end: loading it from its DLL, moving position reports
 * between a radio, CoT and Falcon II endpoints over loopback UDP, parsing RMC and CoT text,
 * storing preferences, and driving its WinForms pages, map loading and geodesy. TestRadio stands
 * in for the host's radio and answers requests synchronously, while helpers build settings XML,
 * radio blocks, Falcon II packets and georeferenced map files. Each test that needs settings first
 * calls Settings, which replaces the whole AppConfig, so it does not depend on what an earlier
 * test left there. Asynchronous results are awaited by polling with a bounded number of 50 ms
 * sleeps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using GarleNex;
using Jalvelin.Utility.Config;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.SA;
using TorteMex.SUS.Utility;
using Xunit;

namespace TorteMex.Tests.GarleNexDT
{
    /// <summary>
    /// The host's radio as the plug-in sees it: it answers an SA data request with the block of
    /// the unit it was given, and keeps what the plug-in sends.
    /// </summary>
    internal class TestRadio : ISPRSARadio
    {
        /// <summary>
        /// Raised only by Report; the code under test subscribes to it to receive the radio's SA
        /// blocks.
        /// </summary>
        public event EventHandler<RadioSAEventArgs> RadioSAUpdate;
        /// <summary>
        /// Counts RequestSAData calls, so a test can check that initialising the plug-in asked the
        /// radio exactly once.
        /// </summary>
        public int Requests;
        /// <summary>
        /// Every block sent toward the radio, in arrival order; tests poll its Count because blocks
        /// forwarded from UDP input arrive after the send returns.
        /// </summary>
        public List<byte[]> Sent = new List<byte[]>();
        /// <summary>
        /// The block RequestSAData answers with; it must be set before the plug-in or router asks,
        /// or a null block is reported.
        /// </summary>
        public byte[] Block;

        /// <summary>
        /// With EchelonID these match the unit identifier E1R1 written into the first test's radio
        /// block and expected on its own dot.
        /// </summary>
        public string RoleID { get { return "R1"; } }
        public string EchelonID { get { return "E1"; } }

        public void RequestSAData()
        {
            // Counted before reporting, so the count is already raised while the handlers run.
            Requests++;
            // Reported synchronously, so whoever calls RequestSAData has received the block by the
            // time the call returns.
            Report(Block);
        }

        public void Report(byte[] block)
        {
            // With no subscriber the block is dropped instead of throwing.
            if (RadioSAUpdate != null)
                RadioSAUpdate(this, new SADataEventArgs(block));
        }

        public void SendSA(byte[] saData)
        {
            Sent.Add(saData);
        }

        public void BeaconChanged()
        {
        }
    }

    /// <summary>
    /// The GarleNex jobs, one at a time: they share the plug-in's settings (AppConfig) and UDP ports
    /// on 127.0.0.1, and the plug-in is the program's single instance, so they run with the other
    /// tests of the SUS singletons.
    /// </summary>
    [Collection("SUS singletons")]
    public class GarleNexTests
    {
        /// <summary>
        /// A single CoT event at 48.5 N 11.25 E with track course 90; tests expect these back as
        /// latitude, longitude and heading, and MalformedReportsAreDropped edits its time
        /// attribute.
        /// </summary>
        private const string COT_REPORT = "<event version=\"2.0\" uid=\"UNIT7\" type=\"a-f-G\" time=\"2024-05-01T10:00:00.000Z\" "
            + "start=\"2024-05-01T10:00:00.000Z\" stale=\"2024-05-01T10:30:00.000Z\" how=\"m-g\">"
            + "<point lat=\"48.5\" lon=\"11.25\" hae=\"0\" ce=\"10\" le=\"10\"/><detail><track course=\"90\" speed=\"3\"/></detail></event>";

        public GarleNexTests()
        {
            // Runs before every test because xUnit creates a new class instance per test, so the
            // resources are set up whichever test runs first.
            SOLBENIAPlugIn.InitResourceMgr();
        }

        private static void Settings(string appSettings, string sections = "")
        {
            // Builds the configuration from the given add elements plus any extra sections such as
            // routerWiring; Settings("") leaves no setting at all.
            AppConfig.Initialize("<configuration><appSettings>" + appSettings + "</appSettings>" + sections + "</configuration>");
        }

        private static string Setting(string key, object value)
        {
            // The value is concatenated as text, so 47100 becomes "47100"; nothing is escaped, so
            // values must not contain quotes.
            return "<add key=\"" + key + "\" value=\"" + value + "\" />";
        }

        /// <summary>
        /// An SA data block of the radio: 27-byte header (length, unit identifier, UTC seconds, fix)
        /// and the unit's RMC sentence.
        /// </summary>
        private static byte[] RadioBlock(string unit, string sentence)
        {
            // 27 header bytes plus one per sentence character: the first test's 64-character
            // sentence gives 91 bytes.
            byte[] block = new byte[27 + sentence.Length];
            // Only byte 1 carries the length and byte 0 stays zero, which holds the length only
            // while the block is under 256 bytes.
            block[1] = (byte)block.Length;
            // The unit is padded with spaces to 16 bytes at offsets 2 to 17; longer names are cut
            // to their first 16 characters.
            Encoding.ASCII.GetBytes(unit.PadRight(16), 0, 16, block, 2);
            // The last header byte; the sentence follows at offset 27.
            block[26] = 3;
            Encoding.ASCII.GetBytes(sentence, 0, sentence.Length, block, 27);
            return block;
        }

        private static Dot WaitForDot(ISituation situation, Func<Dot, bool> match)
        {
            // Up to 100 polls 50 ms apart, about five seconds, before giving up with null, which
            // the callers' Assert.NotNull then reports.
            for (int i = 0; i < 100; i++)
            {
                // The dot table is read only while holding DOTSMutex, released in finally even if
                // match throws.
                situation.DOTSMutex.WaitOne();
                try
                {
                    // Each table entry is a list of dots; only its first dot is tested against
                    // match.
                    Dot dot = situation.DOTS.Values.Select(dots => dots.First.Value).FirstOrDefault(match);
                    if (dot != null)
                        return dot;
                }
                finally
                {
                    // Released before DoEvents and the sleep, so code adding dots is not kept
                    // waiting on the mutex meanwhile.
                    situation.DOTSMutex.ReleaseMutex();
                }
                // the display redraws through the UI thread's messages
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return null;
        }

        private static void Send(int port, byte[] data)
        {
            // A fresh unbound client per datagram; disposing it closes the socket right after the
            // send.
            using (UdpClient client = new UdpClient())
            {
                client.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, port));
            }
        }

        [Fact]
        public void PlugInBesideTheProgramShowsTheRadiosReportsAsDots()
        {
            Settings(Setting("SOLBENIA_SEND_PORT", 47100) + Setting("SOLBENIA_RECEIVE_PORT", 47101));
            // Loaded by the DLL's file name; the result must be a SOLBENIAPlugIn named Positions
            // with an icon.
            ISusSAPlugIn plugin = ConfigurationManager.GetPluginFromPath("GarleNexDT.dll");
            Assert.IsType<SOLBENIAPlugIn>(plugin);
            Assert.Equal("Positions", plugin.Name);
            Assert.NotNull(plugin.Icon);

            TestRadio radio = new TestRadio();
            // RMC trace: 4807.0380,N is 48 + 7.038/60 = 48.1173 and 01131.0000,E is 11 + 31/60 =
            // 11.516667, with track 084.4 taken as heading, the values asserted below.
            radio.Block = RadioBlock("E1R1", "$GPRMC,123519,A,4807.0380,N,01131.0000,E,000.0,084.4,230394,,*6A");
            try
            {
                // default routing: the radio (SPR) to the display (Ground Force Tracker)
                plugin.Initialize(radio);
                // Initialize has called RequestSAData once, and the block was already reported
                // inside that call.
                Assert.Equal(1, radio.Requests);
                UserControl display = plugin.Display;
                Assert.IsType<SOLBENIADisplayCtrl>(display);

                // A second report after the display exists; the dot is then awaited rather than
                // expected at once.
                radio.Report(radio.Block);
                // The situation is a private instance field read by reflection, so renaming
                // TheSituation breaks this test only at run time.
                ISituation situation = (ISituation)typeof(SOLBENIAPlugIn).GetField("TheSituation", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin);
                Dot self = WaitForDot(situation, d => d.UniqueID == "E1R1");
                Assert.NotNull(self);
                Assert.Equal(48.1173, self.Latitude, 4);
                Assert.Equal(11.516667, self.Longitude, 4);
                Assert.Equal(84.4, self.Heading, 1);
                Assert.True(situation.SelfReportReceived);

                // the radio gone: the own dot turns inactive
                plugin.Disconnect();
                // Asserted without waiting, so Disconnect must mark the own dot inactive before it
                // returns.
                Assert.False(self.Active);
                // Pumps pending UI messages before the plug-in is disposed.
                Application.DoEvents();
            }
            finally
            {
                // In finally so a failed assertion still disposes the plug-in.
                plugin.Dispose();
            }
        }

        [Fact]
        public void CoTReportRoutedToFalconIIAndBackBecomesADot()
        {
            // Routing trace: CoT received on 47201 goes out as Falcon II to 47202; the Falcon II
            // source listens on 47202 and passes reports to the display destination, whose
            // transmit port 47210 equals the SOLBENIA_SEND_PORT setting.
            Settings(Setting("SOLBENIA_SEND_PORT", 47210),
                "<routerWiring>"
                + "<source ident=\"COT\" name=\"CoT in\" IPAddress=\"127.0.0.1\" receivePort=\"47201\" transmitPort=\"0\">"
                + "<destination ident=\"FII\" name=\"FII out\" IPAddress=\"127.0.0.1\" receivePort=\"0\" transmitPort=\"47202\" /></source>"
                + "<source ident=\"FII\" name=\"FII in\" IPAddress=\"127.0.0.1\" receivePort=\"47202\" transmitPort=\"0\">"
                + "<destination ident=\"SOLBENIA\" name=\"Ground Force Tracker\" IPAddress=\"127.0.0.1\" receivePort=\"47211\" transmitPort=\"47210\" /></source>"
                + "</routerWiring>");
            Situation situation = new Situation("SELF");
            SARouter router = new SARouter();
            try
            {
                // Refresh reads the routerWiring section and reports failure through LastError;
                // null is passed because no radio takes part in this wiring.
                Assert.True(router.Refresh(null), router.LastError);
                Send(47201, Encoding.UTF8.GetBytes(COT_REPORT));

                // CoT parsed, sent on as a Falcon II packet, parsed again, shown as a dot
                Dot dot = WaitForDot(situation, d => d.UniqueID.Contains("UNIT7"));
                Assert.NotNull(dot);
                Assert.Equal(48.5, dot.Latitude, 4);
                Assert.Equal(11.25, dot.Longitude, 4);
                Assert.Equal(90.0, dot.Heading, 1);
                // Age is the event's time attribute as a DateTime, not an elapsed time.
                Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), dot.Age);
            }
            finally
            {
                // Both are closed in finally so their UDP ports are free for the tests that
                // follow.
                router.Uninitialize();
                situation.Shutdown();
            }
        }

        [Fact]
        public void RadioReportsGoToACursorOnTargetApplicationAndFalconIIReportsToTheRadio()
        {
            // The SPR entries have no address and port 0: they stand for the radio handed to
            // Refresh, not a UDP endpoint, so radio reports go to the CoT listener on 47302 and
            // Falcon II reports received on 47303 go to the radio.
            Settings("", "<routerWiring>"
                + "<source ident=\"SPR\" name=\"SPR\" IPAddress=\"\" receivePort=\"0\" transmitPort=\"0\">"
                + "<destination ident=\"COT\" name=\"CoT out\" IPAddress=\"127.0.0.1\" receivePort=\"0\" transmitPort=\"47302\" /></source>"
                + "<source ident=\"FII\" name=\"FII in\" IPAddress=\"127.0.0.1\" receivePort=\"47303\" transmitPort=\"0\">"
                + "<destination ident=\"SPR\" name=\"SPR\" IPAddress=\"\" receivePort=\"0\" transmitPort=\"0\" /></source>"
                + "</routerWiring>");
            TestRadio radio = new TestRadio();
            // 4830.0000,N gives 48.5, 01115.0000,E gives 11.25 and 101500 gives 10:15:00, which
            // the CoT event must carry as lat, lon and start time.
            radio.Block = RadioBlock("UNIT9", "$GPRMC,101500,A,4830.0000,N,01115.0000,E,003.0,090.0,010524,,*00");
            SARouter router = new SARouter();
            // Bound before Refresh, so the datagram sent during Refresh is already queued when
            // Receive is called.
            using (UdpClient cotApp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47302)))
            {
                try
                {
                    // Refresh asks the radio for its SA data, which goes on to the CoT application
                    Assert.True(router.Refresh(radio), router.LastError);
                    // A lost datagram makes Receive throw after five seconds and fail the test
                    // instead of hanging it.
                    cotApp.Client.ReceiveTimeout = 5000;
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    string cot = Encoding.UTF8.GetString(cotApp.Receive(ref from));
                    Assert.Contains("uid=\"UNIT9\"", cot);
                    Assert.Contains("lat=\"48.5\"", cot);
                    Assert.Contains("lon=\"11.25\"", cot);
                    Assert.Contains("start=\"2024-05-01T10:15:00Z\"", cot);

                    // a Falcon II packet: length, station name, RMC sentence
                    string sentence = "$GPRMC,101600,A,4831.0000,N,01116.0000,E,003.0,090.0,010524,,*00";
                    // Layout, as in the other Falcon II tests: two length bytes, then fields of a
                    // type byte and a length byte that counts these two bytes; the name field is
                    // type 0 with length 7 for the five characters of UNIT8.
                    List<byte> packet = new List<byte> { 0, 0, 0, 7 };
                    packet.AddRange(Encoding.ASCII.GetBytes("UNIT8"));
                    packet.Add(1);
                    // The RMC field is type 1; its length is the 64-character sentence plus 2, 66.
                    packet.Add((byte)(sentence.Length + 2));
                    packet.AddRange(Encoding.ASCII.GetBytes(sentence));
                    // The total, 4 + 5 + 2 + 64 = 75, fits in the low length byte, so byte 0 stays
                    // 0.
                    packet[1] = (byte)packet.Count;
                    Send(47303, packet.ToArray());

                    // Waits about five seconds at most for the forwarded report to reach the
                    // radio.
                    for (int i = 0; i < 100 && radio.Sent.Count == 0; i++)
                        Thread.Sleep(50);
                    byte[] block = Assert.Single(radio.Sent);
                    // The block the radio gets uses RadioBlock's layout: unit in bytes 2 to 17,
                    // sentence from offset 27.
                    Assert.Equal("UNIT8", Encoding.ASCII.GetString(block, 2, 16).Trim());
                    // Minutes come back with five decimals, so the match is 4831.00000 rather than
                    // the 4831.0000 that was sent.
                    Assert.Contains(",4831.00000,N,01116.00000,E,", Encoding.ASCII.GetString(block, 27, block.Length - 27));
                }
                finally
                {
                    router.Uninitialize();
                }
            }
        }

        [Fact]
        public void CoTUidIsTheReportsEchelonIdAndUnitIdEachTime()
        {
            // Only the address and transmit port are set: the protocol sends to the listener bound
            // below.
            RouterConfigItem app = new RouterConfigItem();
            app.IpAddress = "127.0.0.1";
            app.TransmitPort = 47320;
            CoTDataProtocol cot = new CoTDataProtocol();
            SAReport report = new SAReport();
            report.UnitIdentifier = "UNIT9";
            report.NmeaRmcString = "$GPRMC,101500,A,4830.0000,N,01115.0000,E,003.0,090.0,010524,,*00";
            using (UdpClient cotApp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47320)))
            {
                try
                {
                    Assert.True(cot.Initialize(app), cot.LastError);
                    cotApp.Client.ReceiveTimeout = 5000;
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    // the radio's reports carry no echelon id: the same unit each time
                    cot.UpdateHandler_A(new List<SAReport> { report, report });
                    Assert.Contains("uid=\"UNIT9\"", Encoding.UTF8.GetString(cotApp.Receive(ref from)));
                    Assert.Contains("uid=\"UNIT9\"", Encoding.UTF8.GetString(cotApp.Receive(ref from)));
                    // With an EchelonId property the uid is the echelon followed by the unit, E1 +
                    // UNIT9 = E1UNIT9.
                    report.AddOrSetNamedProperty("EchelonId", "E1");
                    cot.UpdateHandler_A(new List<SAReport> { report });
                    Assert.Contains("uid=\"E1UNIT9\"", Encoding.UTF8.GetString(cotApp.Receive(ref from)));
                }
                finally
                {
                    cot.Uninitialize();
                }
            }
        }

        [Fact]
        public void MalformedReportsAreDropped()
        {
            List<SAReport> received = new List<SAReport>();
            CoTDataProtocol cot = new CoTDataProtocol();
            // Results are asserted right after each call, so parsed batches reach this listener
            // before CoTToGeneric returns.
            cot.RegisterListener(reports => received.AddRange(reports));
            // CoT times may come without fractional seconds
            byte[] noFraction = Encoding.UTF8.GetBytes(COT_REPORT.Replace("10:00:00.000Z\" start", "10:00:00Z\" start"));
            cot.CoTToGeneric(noFraction, noFraction.Length);
            // The timestamp comes from the time attribute, read without fractional seconds.
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), Assert.Single(received).NmeaRmc.Timestamp);
            received.Clear();

            FalconIISADataProtocol fii = new FalconIISADataProtocol();
            fii.RegisterListener(reports => received.AddRange(reports));
            // the length bytes must give the packet's length
            byte[] packet = { 0, 9, 0, 7, (byte)'U', (byte)'N', (byte)'I', (byte)'T', (byte)'7' };
            // One byte fewer than the header claims: the packet is dropped and no report reaches
            // the listener.
            fii.FalconIIToGeneric(packet, packet.Length - 1);
            Assert.Empty(received);
            // The same packet with its full length gives exactly one report.
            fii.FalconIIToGeneric(packet, packet.Length);
            Assert.Equal("UNIT7", Assert.Single(received).UnitIdentifier);
        }

        [Fact]
        public void FalconIIPacketsOf256BytesOrMoreAreRead()
        {
            List<SAReport> received = new List<SAReport>();
            FalconIISADataProtocol fii = new FalconIISADataProtocol();
            fii.RegisterListener(reports => received.AddRange(reports));
            // station name and a text message (SMS, type 16) of 250 characters: 261 bytes, 0x01 0x05
            string sms = new string('x', 250);
            List<byte> packet = new List<byte> { 0, 0, 0, 7 };
            packet.AddRange(Encoding.ASCII.GetBytes("UNIT7"));
            packet.Add(16);
            packet.Add((byte)(sms.Length + 2));
            packet.AddRange(Encoding.ASCII.GetBytes(sms));
            packet[0] = (byte)(packet.Count >> 8);
            packet[1] = (byte)packet.Count;
            fii.FalconIIToGeneric(packet.ToArray(), packet.Count);
            string text;
            // The message arrives whole as the report's SMS named property.
            Assert.True(Assert.Single(received).GetNamedProperty("SMS", out text));
            Assert.Equal(sms, text);
        }

        [Fact]
        public void RmcSentencesWithModeAndChecksumAreRead()
        {
            SAReport report = new SAReport();
            // Here the mode field A sits before the checksum *07; the latitude is again 48 +
            // 7.038/60 = 48.1173.
            report.NmeaRmcString = "$GPRMC,123519,A,4807.0380,N,01131.0000,E,022.4,084.4,230394,003.1,W,A*07";
            Assert.Equal(48.1173, report.NmeaRmc.Latitude, 4);
            Assert.Equal("A", report.NmeaRmc.Mode);
            // without the mode field the checksum is not taken for the mode
            report = new SAReport();
            // The last field before the checksum is the variation direction W, and Mode must stay
            // empty.
            report.NmeaRmcString = "$GPRMC,123519,A,4807.0380,N,01131.0000,E,022.4,084.4,230394,003.1,W*6A";
            Assert.Equal(48.1173, report.NmeaRmc.Latitude, 4);
            Assert.Equal(string.Empty, report.NmeaRmc.Mode);
        }

        [Fact]
        public void CoTNumbersKeepTheirDecimalPointUnderACommaCulture()
        {
            // Saved so the finally block can restore it, since this thread goes on to run other
            // tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            RouterConfigItem app = new RouterConfigItem();
            app.IpAddress = "127.0.0.1";
            app.TransmitPort = 47330;
            List<SAReport> received = new List<SAReport>();
            CoTDataProtocol cot = new CoTDataProtocol();
            cot.RegisterListener(reports => received.AddRange(reports));
            using (UdpClient cotApp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47330)))
            {
                try
                {
                    // de-DE formats 48.5 as 48,5; it is set before Initialize, parsing and
                    // sending, so all of them run under it.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    Assert.True(cot.Initialize(app), cot.LastError);
                    byte[] data = Encoding.UTF8.GetBytes(COT_REPORT);
                    cot.CoTToGeneric(data, data.Length);
                    SAReport report = Assert.Single(received);
                    Assert.Equal(48.5, report.NmeaRmc.Latitude, 4);

                    // GenericToCoT builds the event and SendCoTPacket sends it; the listener
                    // receives one datagram from the pair.
                    cot.GenericToCoT(report);
                    cot.SendCoTPacket();
                    cotApp.Client.ReceiveTimeout = 5000;
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    Assert.Contains("lat=\"48.5\"", Encoding.UTF8.GetString(cotApp.Receive(ref from)));
                }
                finally
                {
                    // Restored first, so the culture is back even if Uninitialize throws.
                    Thread.CurrentThread.CurrentCulture = culture;
                    cot.Uninitialize();
                }
            }
        }

        [Fact]
        public void GeoMathGivesDistancesOnTheEllipsoid()
        {
            double distance, bearing;
            // one degree of longitude along the equator
            GeoMath.GetDistanceAndBearing(0, 0, 0, 1, out distance, out bearing);
            Assert.InRange(distance, 111319.4, 111319.6);
            // Vincenty's example: Flinders Peak to Buninyong, 54972.271 m
            GeoMath.GetDistanceAndBearing(-(37 + 57 / 60.0 + 3.72030 / 3600), 144 + 25 / 60.0 + 29.52440 / 3600,
                -(37 + 39 / 60.0 + 10.15610 / 3600), 143 + 55 / 60.0 + 35.38390 / 3600, out distance, out bearing);
            // Degrees, minutes and seconds become d + m/60 + s/3600, negated for the southern
            // latitudes; the range allows about a decimetre either side.
            Assert.InRange(distance, 54972.2, 54972.35);
        }

        [Fact]
        public void PreferencesRouteTheRadioToTheDefaultThirdPartyApplication()
        {
            // Leaves no setting, so only what this test stores is present.
            Settings("");
            ThirdPartyPrefsManager prefs = new ThirdPartyPrefsManager();
            ThirdPartyConfigItem app = new ThirdPartyConfigItem();
            app.Name = "Team Awareness";
            app.Interface = ThirdPartyConfigItem.InterfaceType.COT;
            app.DestinationIP = "127.0.0.1";
            // Ports are strings here and become the integer 47400 on the route.
            app.TransmitPort = "47400";
            app.RecievePort = "0";
            prefs.SetConfigItem(app);
            prefs.SaveConfigDictionary();
            // The default application is chosen by name; the route asserted below carries that
            // name, COT as its Ident, and the item's address and port.
            AppConfig.SetStringVal("DefaultSAAppName", "Team Awareness");

            using (PreferencesControl control = new PreferencesControl(null))
            {
                PreferencesControl.Apply(this, EventArgs.Empty);
            }

            // Exactly one route leaves the radio (SPR) after Apply.
            RouterConfigItem destination = Assert.Single(new RouterManager().GetDestinations("SPR"));
            Assert.Equal("COT", destination.Ident);
            Assert.Equal("Team Awareness", destination.Name);
            Assert.Equal("127.0.0.1", destination.IpAddress);
            Assert.Equal(47400, destination.TransmitPort);
            // Apply keeps the default application name as it was set.
            Assert.Equal("Team Awareness", AppConfig.GetStringVal("DefaultSAAppName", null));
        }

        /// <summary>
        /// Clicks a colour button of the preferences page and, in the ColorPickDialog it opens, the
        /// fourteenth swatch and OK; returns the swatch's colour.
        /// </summary>
        private static Color PickColour(Control page, string button)
        {
            // Stays Color.Empty if the dialog never appears.
            Color picked = Color.Empty;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 50;
                // A Forms timer ticks on this thread's message loop, so it fires only while the
                // button's click is still pumping messages, as a modal dialog's loop does.
                timer.Tick += (sender, e) =>
                {
                    ColorPickDialog dialog = Application.OpenForms.OfType<ColorPickDialog>().FirstOrDefault();
                    // Keeps ticking until the dialog is open.
                    if (dialog == null)
                        return;
                    // Stopped first so no later tick acts on the dialog while this one closes it.
                    timer.Stop();
                    // The fourteenth FramedPictureBox in control order; Single throws unless the
                    // dialog holds exactly one ColorPickControl.
                    Control swatch = dialog.Controls.OfType<ColorPickControl>().Single().Controls.OfType<FramedPictureBox>().ElementAt(13);
                    picked = swatch.BackColor;
                    // OnClick is protected, so it is invoked by reflection to click the swatch as
                    // a user would.
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(swatch, new object[] { EventArgs.Empty });
                    Find<Button>(dialog, "m_bOK").PerformClick();
                };
                // Started before the click, because a modally shown dialog keeps the click from
                // returning until the dialog closes.
                timer.Start();
                Find<Button>(page, button).PerformClick();
            }
            return picked;
        }

        [Fact]
        public void PreferencesPageIsSavedInSusConfigWhenLeftAndReadBack()
        {
            // The port is set so the test can check it survives the round trip through the stored
            // preference data.
            Settings(Setting("SOLBENIA_SEND_PORT", 47600));
            ISusSAPlugIn plugin = ConfigurationManager.GetPluginFromPath("GarleNexDT.dll");
            Color ringColour;
            using (UserControl page = plugin.Preferences)
            {
                Find<CheckBox>(page, "m_cbShowTrails").Checked = true;
                ringColour = PickColour(page, "m_bRingColor");
                // The picked swatch colour shows on the ring colour preview.
                Assert.Equal(ringColour, Find<PictureBox>(page, "m_pbRingColor").BackColor);

                // the page left: PreferencesScreen saves the plug-in's preference data in the module
                ModuleInfo module = new ModuleInfo();
                module.ModuleName = "GarleNex";
                module.ApplicationPath = "GarleNexDT.dll";
                module.ModType = ModuleType.PLUGIN;
                module.AppType = ApplicationType.REMOTEACCESS;
                // Read after the page was changed, so the saved data carries the new values.
                module.Preferences = plugin.PreferenceData;
                ConfigurationManager.GetInstance().SaveModuleInfo(module);
            }

            XmlDocument config = new XmlDocument();
            // SaveModuleInfo writes the user's SUS.config; the module's Preferences element holds
            // the preference data as text, a list of add elements.
            config.Load(Path.Combine(ApplicationHelper.UserDataPath, "SUS.config"));
            string stored = config.SelectSingleNode("/SUSConfig/Modules/Module[@name='GarleNex']/Preferences").InnerText;
            Assert.Contains("<add key=\"ShowDOTTracks\" value=\"True\" />", stored);
            // The colour is stored as its ARGB integer.
            Assert.Contains("<add key=\"SOLBENIARingColor\" value=\"" + ringColour.ToArgb() + "\" />", stored);

            // read back as the active module's preferences are handed to the plug-in
            Settings("");
            // Setting PreferenceData must put the stored settings back into AppConfig, since the
            // port check below runs after Settings("") removed them.
            plugin.PreferenceData = stored;
            using (UserControl page = plugin.Preferences)
            {
                Assert.True(Find<CheckBox>(page, "m_cbShowTrails").Checked);
                // Compared as ARGB because Color equality also compares name and known-colour
                // state, so a colour rebuilt from an integer need not equal the one picked.
                Assert.Equal(ringColour.ToArgb(), Find<PictureBox>(page, "m_pbRingColor").BackColor.ToArgb());
                Assert.Equal(47600, AppConfig.GetIntegerVal("SOLBENIA_SEND_PORT", 0));
            }
        }

        [Fact]
        public void ContextMenuCentresTheDisplayAndTogglesTrailsAndInfo()
        {
            Settings(Setting("SOLBENIA_SEND_PORT", 47500));
            Situation situation = new Situation("SELF");
            try
            {
                using (SOLBENIADisplayCtrl display = new SOLBENIADisplayCtrl(situation))
                {
                    // Panned off centre so m_bCenter has something to undo.
                    display.PanX = 30;
                    display.PanY = -20;
                    foreach (string button in new[] { "m_bCenter", "m_bToggleTrails", "m_bToggleInfo" })
                    {
                        // A new menu for each button, disposed after its click.
                        using (GarleNex.ContextMenu menu = new GarleNex.ContextMenu(display))
                        {
                            // Shown first because Button.PerformClick does nothing for a control
                            // that cannot be selected, such as one that is not visible.
                            menu.Show();
                            ((Button)menu.Controls[button]).PerformClick();
                        }
                    }
                    Assert.Equal(0, display.PanX);
                    Assert.Equal(0, display.PanY);
                    // With no setting present (default false), one toggle each turns ShowDOTTracks
                    // and ShowDOTInfo on.
                    Assert.True(AppConfig.GetBoolVal("ShowDOTTracks", false));
                    Assert.True(AppConfig.GetBoolVal("ShowDOTInfo", false));
                }
            }
            finally
            {
                situation.Shutdown();
            }
        }

        /// <summary>
        /// A 40 x 20 map image of 0.01 degrees a pixel whose upper left corner is 49 N 11 E, with its
        /// world file and, when asked, its projection file.
        /// </summary>
        private static void WriteMap(string folder, string name, bool projection)
        {
            using (Bitmap image = new Bitmap(40, 20))
            {
                image.Save(Path.Combine(folder, name + ".jpg"), ImageFormat.Jpeg);
            }
            // World file lines: pixel width 0.01, two rotation terms 0, pixel height -0.01 (rows
            // run south), then the centre of the upper-left pixel, half a pixel in from the
            // corner: 11.005 - 0.005 = 11 E and 48.995 + 0.005 = 49 N.
            File.WriteAllText(Path.Combine(folder, name + ".jgw"), "0.01\n0\n0\n-0.01\n11.005\n48.995\n");
            // The projection file is WKT for geographic WGS 84;
            // MapsLoadFromGeoreferencedImagesAndReportTheOthers shows an image without it reported
            // instead of loaded.
            if (projection)
                File.WriteAllText(Path.Combine(folder, name + ".prj"), "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137,298.257223563]]]");
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants and takes the first match; a name that is not found throws
            // IndexOutOfRangeException.
            return (T)parent.Controls.Find(name, true)[0];
        }

        private static string[] Names(ListView list)
        {
            // Sorted ordinally so the assertions do not depend on the order the dialog lists
            // entries in.
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).OrderBy(text => text, StringComparer.Ordinal).ToArray();
        }

        private static void Choose(ListView list, string name)
        {
            // Selecting an item is what opens a folder or chooses a file in these dialogs; First
            // throws if the name is not listed.
            list.Items.Cast<ListViewItem>().First(item => item.Text == name).Selected = true;
        }

        [Fact]
        public void BrowseDialogsOpenFoldersAndChooseFilesUnderLinux()
        {
            // A unique temporary folder for each run, deleted in finally.
            string folder = Path.Combine(Path.GetTempPath(), "garlenex-browse-" + Guid.NewGuid().ToString("N"));
            string apps = Path.Combine(folder, "apps");
            string maps = Path.Combine(folder, "maps");
            Directory.CreateDirectory(apps);
            Directory.CreateDirectory(maps);
            File.WriteAllText(Path.Combine(apps, "TeamAware.exe"), "");
            File.WriteAllText(Path.Combine(apps, "readme.txt"), "");
            // area gets its .jgw and .prj, so the map dialogs treat it as georeferenced.
            WriteMap(maps, "area", true);
            try
            {
                // the third-party application's browser: folders and .exe files; a folder opens, Up goes back
                using (FileBrowserDialog dialog = new FileBrowserDialog())
                {
                    // A folder given as SelectedFile makes the dialog open in it.
                    dialog.SelectedFile = folder;
                    dialog.Show();
                    ListView list = Find<ListView>(dialog, "m_lvBrowser");
                    Assert.Equal(new[] { "apps", "maps" }, Names(list));
                    Choose(list, "apps");
                    // readme.txt is left out: only folders and .exe files are listed.
                    Assert.Equal(new[] { "TeamAware.exe" }, Names(list));
                    Find<Button>(dialog, "m_bUp").PerformClick();
                    Assert.Equal(new[] { "apps", "maps" }, Names(list));
                    // Up leaves apps unopened again, so it is chosen once more before the file.
                    Choose(list, "apps");
                    Choose(list, "TeamAware.exe");
                    // Choosing a file sets SelectedFile to its full path and enables OK.
                    Assert.Equal(Path.Combine(apps, "TeamAware.exe"), dialog.SelectedFile);
                    Assert.True(Find<Button>(dialog, "m_bOk").Enabled);
                }

                // Load Map lists the georeferenced images only and loads the chosen one
                using (GeoImageFileBrowserDialog dialog = new GeoImageFileBrowserDialog(Path.Combine(maps, "area.jpg"), "Load Map"))
                {
                    dialog.Show();
                    // Only the image is listed; its .jgw and .prj files are not.
                    Assert.Equal(new[] { "area.jpg" }, Names(Find<ListView>(dialog, "m_lvBrowser")));
                    Find<Button>(dialog, "m_bOk").PerformClick();
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    Assert.Equal(1, MapHandler.LoadedMapCount);
                }

                // Load Directory's folder tree opens at the folder and loads its maps
                MapHandler.DisposeMaps();
                // MapHandler is static, and its maps were disposed just before, so the count of 1
                // below comes from this folder alone.
                using (GeoImageFolderBrowser dialog = new GeoImageFolderBrowser("Load Directory"))
                {
                    dialog.PathSpec = maps;
                    dialog.Show();
                    Assert.Equal(maps, dialog.PathSpec);
                    Find<Button>(dialog, "m_btnOK").PerformClick();
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    Assert.Equal(1, MapHandler.LoadedMapCount);
                }
            }
            finally
            {
                // Static MapHandler state is cleared even after a failed assertion, so later tests
                // start with no maps.
                MapHandler.DisposeMaps();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void BrowseDialogShowsAFolderTheAccountCannotReadEmptyAndGoesUpFromIt()
        {
            // /proc/1/map_files: a folder that this account (root too, in a container) cannot read
            using (FileBrowserDialog dialog = new FileBrowserDialog())
            {
                // Opens in /proc/1, whose map_files entry is listed but cannot be read by this
                // account.
                dialog.SelectedFile = "/proc/1";
                dialog.Show();
                ListView list = Find<ListView>(dialog, "m_lvBrowser");
                Choose(list, "map_files");
                // An unreadable folder is shown empty instead of throwing, and the cursor is back
                // to the default.
                Assert.Empty(list.Items);
                Assert.Equal(Cursors.Default, Cursor.Current);
                Find<Button>(dialog, "m_bUp").PerformClick();
                // Up returns to /proc/1, whose listing includes map_files.
                Assert.Contains("map_files", Names(list));
            }
        }

        [Fact]
        public void MapsLoadFromGeoreferencedImagesAndReportTheOthers()
        {
            string folder = Path.Combine(Path.GetTempPath(), "garlenex-maps-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                WriteMap(folder, "area", true);
                WriteMap(folder, "noprojection", false);

                // False because one image could not be loaded; its name is in the single error
                // while the other image still loads.
                Assert.False(MapHandler.EnumerateMaps(folder + "\\"));
                Assert.Equal(1, MapHandler.LoadedMapCount);
                Assert.Contains("noprojection", Assert.Single(MapHandler.Errors));
                // Extents trace: left 11.005 - 0.005 = 11.0, top 49.0, right 11.0 + 40 × 0.01 =
                // 11.4, bottom 49.0 - 20 × 0.01 = 48.8.
                GeoBitmap map = MapHandler.Maps[0];
                Assert.Equal(49.0, map.TopLatitude, 6);
                Assert.Equal(11.0, map.LeftLongitude, 6);
                Assert.Equal(48.8, map.BottomLatitude, 6);
                Assert.Equal(11.4, map.RightLongitude, 6);

                // A path to one georeferenced image is accepted too and returns true.
                Assert.True(MapHandler.EnumerateMaps(Path.Combine(folder, "area.jpg")));
                MapHandler.DisposeMaps();
                // DisposeMaps empties the static list.
                Assert.Equal(0, MapHandler.LoadedMapCount);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DotsGiveTheirPositionAsMgrs()
        {
            SAReport report = new SAReport();
            report.NmeaRmc.Latitude = 38.8895;
            report.NmeaRmc.Longitude = -77.0352;
            // Longitude -77.0352 gives zone floor((-77.0352 + 180) / 6) + 1 = 18 and latitude
            // 38.8895 band S (32 to 40 N); the string is zone, band, two square letters and
            // five-digit easting and northing, a 1 m resolution.
            Assert.Equal("18SUJ2348606483", new Dot(report).MGRSString);
            report = new SAReport();
            report.NmeaRmc.Latitude = -33.8568;
            report.NmeaRmc.Longitude = 151.2153;
            // Southern hemisphere: 151.2153 E gives zone floor(331.2153 / 6) + 1 = 56, and
            // -33.8568 falls in band H (-40 to -32).
            Assert.Equal("56HLH3490052288", new Dot(report).MGRSString);
        }
    }
}
