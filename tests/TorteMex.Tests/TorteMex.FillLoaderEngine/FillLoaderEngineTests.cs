/*
 * Tests the fill loader engine from script to radio. A sign-in-and-status script is round-tripped
 * through XML, plans are summarised, and firmware comparitors are queried. SPRProtocol is driven
 * over AcknowledgingTransport, which answers every write at once, to check segment layout,
 * document signing, and a reset that survives an unsolicited report. One test runs a whole
 * ProgrammingSession against a separate radio process over a serial port. Asynchronous results
 * reach the tests through blocking collections taken with a 20-second limit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using TorteMex.FillLoaderEngine;
using TorteMex.FillLoaderEngine.Transformer;
using Xunit;

namespace TorteMex.Tests.FillLoaderEngine
{
    /// <summary>
    /// DssController.SignFile moves the process into the signing utility's folder, so these tests do not run beside others.
    /// </summary>
    [CollectionDefinition("FillLoaderEngine", DisableParallelization = true)]
    public class FillLoaderEngineCollection
    {
    }

    /// <summary>
    /// Binds these tests to the non-parallel collection defined above.
    /// </summary>
    [Collection("FillLoaderEngine")]
    public class FillLoaderEngineTests
    {
        /// <summary>
        /// {0} is the message type code, {1} the destination and {2} the XML-escaped payload. The
        /// source is fixed at 512.
        /// </summary>
        private const string CommandFormat = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><ProtocolInfo><MessageTypeCode>{0}</MessageTypeCode>" +
            "<Source>512</Source><Destination>{1}</Destination><Payload>{2}</Payload></ProtocolInfo>";

        /// <summary>
        /// Signs in (a failure ends the script), then asks the radio's status, as the programming plug-in's scripts do.
        /// </summary>
        private static FillScript SignInAndStatusScript(string password)
        {
            // Aborting jumps straight to the end request, so a failed step skips the rest of the
            // script.
            FillScript script = new FillScript { StartRequestID = 1, AbortEntryPoint = Request.EndID };
            // The payload is escaped because it sits as text inside the Payload element. The test
            // tests pass "wrong" to make sign-in fail.
            Request signIn = new Request(1, 5000, 5000, string.Format(CommandFormat, 32, 16,
                SecurityElement.Escape("<auth><username name=\"\" pass=\"" + password + "\"/></auth>"))) { DisplayName = "Signing in", EngineOverride = "radio" };
            // Result code 0 moves on to request 2.
            signIn.AddResponse(new RequestResponse(2, "result code=\"0\"", ResponseType.SUCCESS, string.Empty));
            // Any result code that does not start with 0 ends the script with this error.
            signIn.AddResponse(new RequestResponse(Request.EndID, "result code=\"[^0]\"", ResponseType.ERROR, "Authentication failed"));
            Request status = new Request(2, 5000, 5000, string.Format(CommandFormat, 33, 17,
                SecurityElement.Escape("<status><request type=\"radio\" report=\"now\"/></status>"))) { DisplayName = "Radio status", EngineOverride = "radio" };
            // The inline s flag lets .* span line breaks, so a multi-line status element still
            // matches.
            status.AddResponse(new RequestResponse(Request.EndID, "<status>(?s-:.*)</status>", ResponseType.Expected, string.Empty));
            status.AddResponse(new RequestResponse(Request.EndID, "result code=\"[^0]\"", ResponseType.Expectederror, "No status"));
            script.AddRequest(signIn);
            script.AddRequest(status);
            return script;
        }

        [Fact]
        public void FillScriptComesBackFromItsXmlAndIsWalkedThroughItsSuccessResponses()
        {
            // Builds and serialises a script, then reloads it from the document's text to check
            // that nothing is lost.
            FillScript script = SignInAndStatusScript("secret");
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(script.ToXml(doc));

            FillScript loaded = new FillScript();
            loaded.FromXml(new XmlDocument { InnerXml = doc.OuterXml }.DocumentElement);

            // Three, not two: the reloaded script also counts the end request, whose command is
            // empty, as the last assertion shows.
            Assert.Equal(3, loaded.NumberOfRequests);
            // Finds the reloaded request by the command text of the original, which also shows the
            // command text survives the round trip.
            Request status = loaded.GetRequestByCommandText(script.GetRequestByID(2).Command);
            Assert.Equal(2, status.ID);
            Assert.Equal("radio", status.EngineOverride);
            Assert.Equal(5000, status.ReceiveTimeout);
            // The Expectederror type given in the script comes back as Error after reloading.
            Assert.Equal(ResponseType.Error, status.Responses[1].Type);
            Assert.Equal("No status", status.Responses[1].Message);
            Assert.Equal("<status>(?s-:.*)</status>", status.Responses[0].ExpectedResponse);
            Assert.Null(loaded.GetRequestByCommandText("not in the script"));
            Assert.Equal(string.Empty, loaded.GetRequestByID(Request.EndID).Command);
        }

        /// <summary>
        /// Records only busy, ready and the failure name, so the test can check the order of
        /// notifications.
        /// </summary>
        private sealed class PlanClient : IRPAPlanStatus
        {
            public readonly List<string> Calls = new List<string>();

            public void PlanBusy() { Calls.Add("busy"); }

            public void PlanProgress(int value, int max) { }

            public void PlanReady() { Calls.Add("ready"); }

            public void PlanNotReady(PlanFailureType failure) { Calls.Add(failure.ToString()); }
        }

        private static string WritePlan(string version)
        {
            string path = Path.GetTempFileName();
            // Three stations are written, but the summary test below expects only Mobile1 and
            // Hand1. The 200-character key content makes HasKeys true.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Plan version=\"" + version + "\" domain=\"Exercise\">\n" +
                "  <Name>Exercise North</Name>\n  <ExportRestriction>None</ExportRestriction>\n  <Description>Two VHF radios</Description>\n" +
                "  <KeyPack><KeyRing><Content>" + new string('A', 200) + "</Content></KeyRing></KeyPack>\n  <Stations>\n" +
                "    <Station><Name>Mobile1</Name><RadioType>RF-5800V-MP</RadioType></Station>\n" +
                "    <Station><Name>Hand1</Name><RadioType>RF-5800V-HH</RadioType></Station>\n" +
                "    <Station><Name>Leader</Name><RadioType>RF-7800S</RadioType></Station>\n  </Stations>\n</Plan>\n");
            return path;
        }

        [Fact]
        public void PlanSummaryListsItsInfoStationsAndKeysAndRefusesAnUnsupportedVersion()
        {
            PlanClient client = new PlanClient();
            using (RPAPlan plan = new RPAPlan())
            {
                plan.LoadPlanSummary(WritePlan("3.1"), client);

                // The expected layout is a label, a tab and the value on each line, with the
                // description indented on its own line, each line ending in CRLF.
                Assert.Equal("Version:\t3.1\r\nName:\tExercise North\r\nDescription:\r\n\tTwo VHF radios\r\n", plan.GetPlanInfo());
                Assert.Equal(new[] { "Mobile1", "Hand1" }, plan.GetStationInfo().ConvertAll(station => station.Name));
                Assert.Equal(new[] { InterfaceType.ComPort, InterfaceType.PPP }, plan.GetStationInfo()[0].SupportedInterfaces);
                Assert.True(plan.HasKeys);
                Assert.Equal(new[] { "busy", "ready" }, client.Calls);

                // Cleared so the second load's notifications are checked on their own.
                client.Calls.Clear();
                plan.LoadPlanSummary(WritePlan("9.9"), client);
                // Version 9.9 is refused: the info is emptied and the client hears busy, then
                // UnsupportedVersion, never ready.
                Assert.Equal(string.Empty, plan.GetPlanInfo());
                Assert.Equal(new[] { "busy", "UnsupportedVersion" }, client.Calls);
            }
        }

        [Fact]
        public void ComparitorsPickTheClosestVersionNotAboveTheRadiosAndTheNewest()
        {
            // The radio runs v2.13. v3.0 lies above it, and of v2.12b and v2.10, v2.12b is the
            // closest below.
            Assert.Equal("v2.12b", ComparitorFactory.GetComparitor("RF-5800V-HH").GetClosestFirmwareVersion("v2.13", new[] { "v3.0", "v2.12b", "v2.10" }));
            // Expected newest is 07.10.01, above both 07.04.00 and 06.99.99.
            Assert.Equal("07.10.01", ComparitorFactory.GetComparitor("RF-7800S").GetNewestFirmwareVersion(new[] { "07.04.00", "07.10.01", "06.99.99" }));
            // An unknown radio type throws rather than returning a comparitor.
            Assert.Throws<NoSuchComparitorException>(() => ComparitorFactory.GetComparitor("RF-0000"));
        }

        /// <summary>
        /// Takes what the protocol writes, and acknowledges each message as the radio does.
        /// </summary>
        private sealed class AcknowledgingTransport : IFillTransport
        {
            /// <summary>
            /// Keeps a trimmed copy of every write, the first dataLength bytes, so segment sizes
            /// can be checked exactly.
            /// </summary>
            public readonly List<byte[]> Written = new List<byte[]>();

            public ITransportStatus StatusClient { get; set; }

            public void ChangeCommParam(TransportParams paramEnum, object newValue) { }

            public long GetAdjustedTimeout(int initialTimeout) { return initialTimeout; }

            public void Open() { }

            public void Open_A() { }

            public void Close() { }

            public void Close_A() { }

            public void Write(byte[] dataOut, int dataLength)
            {
                Written.Add(dataOut.Take(dataLength).ToArray());
                // Each write is answered at once with an eight-byte reply of zeros, so every
                // segment is acknowledged without a radio.
                StatusClient.ReceivedData(new byte[8], 8);
            }

            public void Dispose() { }
        }

        [Fact]
        public void ProtocolSendsFilesInNumberedSegmentsAndSignsADocumentMarkedSignContents()
        {
            AcknowledgingTransport transport = new AcknowledgingTransport();
            SPRProtocol protocol = new SPRProtocol(transport);

            // The fill is 6 + 5000 + 7 = 5013 characters, more than one segment holds.
            string fill = "<fill>" + new string('F', 5000) + "</fill>";
            Assert.True(protocol.Send(string.Format(CommandFormat, 16, 3, SecurityElement.Escape(fill)), 5000));
            // Each segment has an 8-byte header and a 2-byte segment number, so 4086 data bytes
            // fit in 4096. The second segment carries the remaining 5013 - 4086 = 927 bytes plus
            // 10, which is 937.
            Assert.Equal(new[] { 4096, 8 + 2 + fill.Length - 4086 }, transport.Written.Select(message => message.Length));
            // The 1-based segment number is read from bytes 8 and 9.
            Assert.Equal(new[] { 1, 2 }, transport.Written.Select(message => (int)BitConverter.ToUInt16(message, 8)));
            // Bytes 2 and 3 hold the length after the header: 2 + 4086 = 4088.
            Assert.Equal(4088, BitConverter.ToUInt16(transport.Written[0], 2));

            transport.Written.Clear();
            string keys = "<keys signContents=\"True\"><key tag=\"1\" /></keys>";
            // Signing changes the current directory, so it is saved here and restored in finally,
            // where later tests resolve paths from the original folder.
            string directory = Environment.CurrentDirectory;
            try
            {
                Assert.True(protocol.Send(string.Format(CommandFormat, 17, 3, SecurityElement.Escape(keys)), 5000));
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
            byte[] segment = transport.Written.Single();
            // Bytes 0 and 1 carry the message type code given in the command, 17.
            Assert.Equal(17, BitConverter.ToUInt16(segment, 0));
            // The document text starts after the 10 bytes of header and segment number.
            string sent = Encoding.UTF8.GetString(segment, 10, segment.Length - 10);
            // The signContents attribute is stripped before sending, and a signature comment is
            // added to the document.
            Assert.StartsWith("<keys>", sent);
            Assert.DoesNotContain("signContents", sent);
            Assert.Contains("<!--DSS-SHA1:", sent);
        }

        [Fact]
        public void ResetRequestIsNotFailedByTheRadiosSAReportToTheHostsSAAddress()
        {
            AcknowledgingTransport transport = new AcknowledgingTransport();
            SPRProtocol protocol = new SPRProtocol(transport);
            FillEngine engine = new FillEngine(protocol) { Name = "radio" };
            BlockingCollection<Request> answered = new BlockingCollection<Request>();
            // Only request results are collected. The callback may run on another thread, so a
            // blocking collection hands them to the test.
            engine.Initialize_A((input, data) =>
            {
                if (input == (int)ProgSessionStateMachine.PS_StateInput.PS_REQUEST_RESULT) answered.Add((Request)data);
            });
            // the programming plug-in's reset request: the radio restarts without a reply, any reply fails it
            Request reset = new Request(1, 500, 500, string.Format(CommandFormat, 38, 2, string.Empty)) { CommsLossIsOKForThisRequest = true };
            // An empty reply means success; any other reply matches the empty pattern below and
            // fails the reset.
            reset.AddResponse(new RequestResponse(Request.EndID, "^$", ResponseType.SUCCESS, string.Empty));
            reset.AddResponse(new RequestResponse(Request.EndID, string.Empty, ResponseType.ERROR, "Reset failed."));
            engine.SubmitRequest_A(reset);

            // the radio's own SA report (EXT_SA) to the host's SA address 0x201, from its SA processor, while the reset waits
            byte[] situation = Encoding.ASCII.GetBytes("$GPRMC,120000,A,3900.0,N,07700.0,W,0.0,0.0,010116,,*00");
            byte[] report = new byte[8 + situation.Length];
            // Four ushorts give the 8-byte header, copied in memory order. The first field is the
            // code, the second the payload length, then the destination 0x201 and a fourth field.
            Buffer.BlockCopy(new ushort[] { 49, (ushort)situation.Length, 0x201, 0x00E }, 0, report, 0, 8);
            Buffer.BlockCopy(situation, 0, report, 8, situation.Length);
            // The report is fed straight into the protocol as if it arrived while the reset waits.
            protocol.ReceivedData(report, report.Length);

            Request result;
            // Waits up to 20 seconds; the reset must still end in SUCCESS despite the unrelated
            // report.
            Assert.True(answered.TryTake(out result, 20000));
            Assert.Equal(ResponseType.SUCCESS, result.RXdResponse.Type);
            engine.Dispose();
            protocol.Dispose();
        }

        private sealed class SessionClient : IProgSessionStatus, IStatusDisplay
        {
            /// <summary>
            /// Each callback adds one report, so the test can take them one at a time in arrival
            /// order.
            /// </summary>
            public readonly BlockingCollection<object> Reports = new BlockingCollection<object>();

            public object Next()
            {
                object report;
                // A timeout yields "nothing", which makes the next assertion fail with a visible
                // value instead of hanging.
                return Reports.TryTake(out report, 20000) ? report : "nothing";
            }

            public void ProgSessionReady() { Reports.Add("ready"); }
            /// <summary>
            /// Each _A callback forwards to its plain form, so both report the same way.
            /// </summary>
            public void ProgSessionReady_A() { ProgSessionReady(); }
            public void ProgSessionComplete(ProgSessionCompleteResult result, string info) { Reports.Add(Tuple.Create(result, info)); }
            public void ProgSessionComplete_A(ProgSessionCompleteResult result, string info) { ProgSessionComplete(result, info); }
            public void ShutdownComplete() { Reports.Add("shutdown"); }
            public void ShutdownComplete_A() { ShutdownComplete(); }
            public void SessionInitializeFailure(EngineInitFailure reason) { Reports.Add(reason); }
            public void SessionInitializeFailure_A(EngineInitFailure reason) { SessionInitializeFailure(reason); }
            public void FatalError(string infoText) { Reports.Add(infoText); }
            public void FatalError_A(string infoText) { FatalError(infoText); }
            public void StartWaitCursor() { }
            public void KillWaitCursor() { }
            public void OverallProgress(string status, long overallValue, long overallMax) { }
            public void EnableAbortButton(bool enable) { }
            public void AtomicProgress(string status, long value, long max) { }
            public void AdvanceOverall() { }
            public void AdvanceAtomic() { }
            public void AppFatalError(string strError) { }
            public void AddNotification(string strNote) { }
            public void ClearNotifications() { }
            public void RemoveNotification(string messageToRemove) { }
        }

        [Fact]
        public void SessionRunsScriptsOnTheRadioThroughItsStateMachineAndStopsAtAWrongPassword()
        {
            // The radio stand-in (stubs/SprRadio) makes its serial ports and registry entries, then prints a line.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SprRadio.exe") + "\" --password secret --serial 424250 --ports /dev/ttyS66,/dev/ttyS67");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            // The radio process talks on ttyS67, and the test opens ttyS66.
            using (Process device = Process.Start(startInfo))
            {
                try
                {
                    // Reading the first line waits until the radio has made its ports, before the
                    // transport opens one.
                    Assert.StartsWith("SprRadio 424250", device.StandardOutput.ReadLine());

                    EventDrivenSerialTransportSpr transport = new EventDrivenSerialTransportSpr("/dev/ttyS66", 115200);
                    SPRProtocol protocol = new SPRProtocol(transport);
                    FillEngine engine = new FillEngine(protocol) { Name = "radio" };
                    SessionClient client = new SessionClient();
                    using (ProgrammingSession session = new ProgrammingSession(client, engine, new IFillEngine[] { engine }, null))
                    {
                        // The session must report ready before any script starts.
                        session.Initialize_A(client);
                        Assert.Equal("ready", client.Next());

                        FillScript refused = SignInAndStatusScript("wrong");
                        session.StartMultiSession_A(refused);
                        // The wrong password takes the error response: the script fails with its
                        // message, and request 2 is never answered.
                        Assert.Equal(Tuple.Create(ProgSessionCompleteResult.ScriptFailure, "Authentication failed"), client.Next());
                        Assert.Null(refused.GetRequestByID(2).RXdResponse);

                        FillScript signedIn = SignInAndStatusScript("secret");
                        session.StartMultiSession_A(signedIn);
                        Assert.Equal(Tuple.Create(ProgSessionCompleteResult.ScriptComplete, string.Empty), client.Next());
                        // The status reply carries the serial number given to the radio process.
                        Assert.Contains("<serial_num>424250</serial_num>", signedIn.GetRequestByID(2).RXdResponse.ResponseText);

                        session.Shutdown_A();
                        Assert.Equal("shutdown", client.Next());
                        // Shutdown also leaves the engine uninitialised.
                        Assert.False(engine.IsInitialized);
                    }
                    engine.Dispose();
                    protocol.Dispose();
                    transport.Dispose();
                }
                finally
                {
                    // Killed in finally, so a failing assertion does not leave the radio process
                    // running.
                    device.Kill();
                }
            }
        }

        [Fact]
        public void PlanWithoutAClientLoadsAndGivesTheVersionOfARootRightAfterTheDeclaration()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Plan version=\"3.1\"><Name>Exercise North</Name></Plan>");
            try
            {
                using (RPAPlan plan = new RPAPlan())
                {
                    // Calling AbortLoad before any load must not stop the loads that follow.
                    plan.AbortLoad();
                    Assert.Equal("3.1", plan.LoadPlanVersion(path));
                    // Loads with no client on a background thread. A Join that times out after 30
                    // seconds shows the load hung.
                    Thread load = new Thread(() => plan.LoadPlanFile(path, null)) { IsBackground = true };
                    load.Start();
                    Assert.True(load.Join(30000));
                }
            }
            finally
            {
                // Deleted even if the load fails.
                File.Delete(path);
            }
        }
    }
}
