/*
 * Covers the RF-7800S programming path from plan to radio. TransformEngine turns a one-station
 * plan into a fill script, and the payload of each request is checked. DiscoveryEngine is run
 * against a SprRadio process to check sign-in and identification with right, wrong and XML-special
 * passwords. RF7800SProgrammer is driven through its dialog as a user would, and the radio's log
 * lines show what arrived. Each Radio copies its process's output into a blocking collection that
 * tests drain, and dialogs are found by polling Application.OpenForms, then driven from the test
 * thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TorteMex.FillLoaderEngine;
using TorteMex.FillLoaderEngine.Transformer;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Programming;
using TorteMex.Tests.PPS.Core;
using Xunit;

namespace TorteMex.Tests.PPS.Plugin.RF7800S.Programming
{
    /// <summary>
    /// The radios' ports are found in the registry, where every radio stand-in running registers: these tests run
    /// apart from the others that start one.
    /// </summary>
    [CollectionDefinition("RF-7800S programming", DisableParallelization = true)]
    public class ProgrammingCollection
    {
    }

    [Collection("RF-7800S programming")]
    public class ProgrammingTests
    {
        /// <summary>
        /// A plan of one station on one keyed network, as the host writes it (the station's and the waveform's own
        /// ToXml); the programming engine adds the role (RoleID, ConfigID, RoleDescription) of each radio before its transform.
        /// </summary>
        private static XmlDocument Plan(string stationName, string frequency)
        {
            // The station name and frequency are inserted as raw text, so they must not contain
            // XML markup characters. The station is the network's only member, and the network is
            // keyed with TEK1, tag 1, which the fill and key payloads are checked against.
            XmlDocument plan = new XmlDocument();
            plan.LoadXml("<Plan><Name>EXERCISE</Name>" +
                "<Stations><Station><Name>" + stationName + "</Name><RadioType>RF-7800S - TR</RadioType><role><echelon id=\"PLT\" /><roles /></role></Station></Stations>" +
                "<Networks><Network Waveform=\"RF-7800V-TGW2\"><Name>ALPHA</Name><Members><Name>" + stationName + "</Name></Members>" +
                "<Preset PresetType=\"TGW2\"><PrimaryFrequency>" + frequency + "</PrimaryFrequency><KeyName>TEK1</KeyName></Preset></Network></Networks>" +
                "<Keys><Key name=\"TEK1\" tag=\"1\" type=\"AES256\">00112233445566778899AABBCCDDEEFF</Key></Keys></Plan>");
            return plan;
        }

        /// <summary>The station the plan programs a radio as (as RF7800STR hands itself to RF7800SProgrammer).</summary>
        private sealed class Station : RouteGeneratorTests.Station, IProgrammable
        {
            /// <summary>
            /// Both members are empty because this station is never programmed itself; it only has
            /// to satisfy IProgrammable.
            /// </summary>
            public void Program(IEnumerable<IProgrammable> assets, XmlDocument planData, IProgrammingStatus statusRecipient) { }
            public void Abort() { }
        }

        /// <summary>
        /// Each request's Command is an XML envelope whose Payload element holds a second XML
        /// document as text. InnerText gives that text back unescaped, and it is parsed on its own.
        /// Every request passed here must also have Destination "3".
        /// </summary>
        private static XmlDocument Payload(Request request)
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(request.Command);
            XmlDocument payload = new XmlDocument();
            payload.LoadXml(envelope.SelectSingleNode("/ProtocolInfo/Payload").InnerText);
            Assert.Equal("3", envelope.SelectSingleNode("/ProtocolInfo/Destination").InnerText);
            return payload;
        }

        [Fact]
        public void PlanTransformsIntoFillKeysCamAndRoleDownloadsEndingInACheckAndASchemaRefusesABadPlan()
        {
            Station station = new Station { Name = "LEADER" };
            // The blocking collection lets this thread wait for TransformFinished, which the
            // engine may raise on another thread.
            BlockingCollection<Tuple<TransformGenerationStatus, string>> finished = new BlockingCollection<Tuple<TransformGenerationStatus, string>>();
            TransformEngine engine = new TransformEngine { CreatePlanFile = true, CreateKeyFile = true, CreateCamFile = true };
            engine.TransformFinished += (result, info) => finished.Add(Tuple.Create(result, info));

            XmlDocument plan = Plan(station.Name, "1350");
            // The test calls TransformEngine directly, so it adds the RoleID element itself.
            plan.DocumentElement.AppendChild(plan.CreateElement("RoleID")).InnerText = station.Name;
            engine.BeginTransform(plan, station.Name, new IStation[] { station });
            Tuple<TransformGenerationStatus, string> transformed;
            // Gives the transform 20 seconds to finish.
            Assert.True(finished.TryTake(out transformed, 20000));
            Assert.Equal(TransformGenerationStatus.Succeeded, transformed.Item1);

            FillScript script = engine.GetFillScript();
            // five requests and the end marker
            Assert.Equal(6, script.NumberOfRequests);
            // Request 1 is the net fill: its name, key tag and primary frequency come from the
            // plan.
            XmlDocument fill = Payload(script.GetRequestByID(1));
            Assert.Equal("ALPHA", fill.SelectSingleNode("/radio-fill/net/@name").Value);
            Assert.Equal("1", fill.SelectSingleNode("/radio-fill/net/key/@tag").Value);
            Assert.Equal("1350", fill.SelectSingleNode("/radio-fill/net/freq/primary/@freq").Value);
            // Request 2 carries the key text, found by its tag 1.
            Assert.Equal("00112233445566778899AABBCCDDEEFF", Payload(script.GetRequestByID(2)).SelectSingleNode("/radio-keys/key[@tag='1']").InnerText);
            // Request 3 puts the station in slot 1 of the cam vector.
            Assert.Equal(station.Name, Payload(script.GetRequestByID(3)).SelectSingleNode("/cam-vector/slot[@index='1']/@station").Value);
            // Request 4 is the role: its id is the RoleID added above, and its echelon "PLT" comes
            // from the station's role element.
            Assert.Equal(station.Name, Payload(script.GetRequestByID(4)).SelectSingleNode("/role/id/@name").Value);
            Assert.Equal("PLT", Payload(script.GetRequestByID(4)).SelectSingleNode("/role/echelon/@id").Value);
            // Request 5 is a command with message type code 39, and its expected response has
            // RequestID -1.
            Assert.Contains("<MessageTypeCode>39</MessageTypeCode>", script.GetRequestByID(5).Command);
            Assert.Equal(-1, script.GetRequestByID(5).Responses[0].RequestID);

            // A non-numeric frequency must make the transform report Failed rather than produce a
            // script.
            plan = Plan(station.Name, "high");
            plan.DocumentElement.AppendChild(plan.CreateElement("RoleID")).InnerText = station.Name;
            engine.BeginTransform(plan, station.Name, new IStation[] { station });
            Assert.True(finished.TryTake(out transformed, 20000));
            Assert.Equal(TransformGenerationStatus.Failed, transformed.Item1);
        }

        /// <summary>
        /// The radio stand-in (stubs/SprRadio) on its own ports; its log lines are collected.
        /// </summary>
        private sealed class Radio : IDisposable
        {
            /// <summary>
            /// The radio process, which is killed and disposed together with this object.
            /// </summary>
            private readonly Process m_device;
            public readonly BlockingCollection<string> Log = new BlockingCollection<string>();
            public readonly string PortName;

            /// <summary>
            /// The password is quoted in the argument string, so values holding spaces or XML
            /// characters reach the process whole.
            /// </summary>
            public Radio(string serial, string hostPort, string asyncPort, string password = "secret")
            {
                PortName = hostPort;
                ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SprRadio.exe") +
                    "\" --password \"" + password + "\" --serial " + serial + " --ports " + hostPort + "," + asyncPort);
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                m_device = Process.Start(startInfo);
                // The first output line is read synchronously and must start with "SprRadio" and
                // the serial, so the radio is ready before the constructor returns.
                Assert.StartsWith("SprRadio " + serial, m_device.StandardOutput.ReadLine());
                new Thread(() =>
                {
                    string line;
                    while ((line = m_device.StandardOutput.ReadLine()) != null)
                    {
                        // Drops a fixed 9-character prefix from every line, so tests compare text
                        // like "type 32: ..."; every line is assumed to be at least 9 characters
                        // long.
                        Log.Add(line.Substring(9));
                    }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Takes lines until none arrives for 200 ms, so it returns once the log goes quiet.
            /// Taken lines are removed, so the next call sees only newer ones.
            /// </summary>
            public List<string> Lines()
            {
                List<string> lines = new List<string>();
                string line;
                while (Log.TryTake(out line, 200))
                {
                    lines.Add(line);
                }
                return lines;
            }

            public void Dispose()
            {
                m_device.Kill();
                m_device.Dispose();
            }
        }

        /// <summary>
        /// A discovery engine over this test's radio alone (another radio stand-in running on this
        /// machine is left alone) that sets retrieved at the end of each run.
        /// </summary>
        private static DiscoveryEngine Discovery(Radio radio, SPRPortCollection ports, AutoResetEvent retrieved, out SPRPort found)
        {
            // EnumerateDevices finds every registered radio port. All ports but this radio's are
            // then removed, so a run touches only this test's process.
            ports.EnumerateDevices();
            foreach (SPRPort other in ports.SPRPorts.Where(port => port.PortName != radio.PortName))
            {
                ports.Remove(other.PortName);
            }
            // Looks the radio's port up by name in the remaining collection.
            found = ports[radio.PortName];
            DiscoveryEngine discovery = new DiscoveryEngine(ports);
            // Because the event auto-resets, each WaitOne consumes the signal of exactly one
            // finished run.
            discovery.RadioInfoRetrieved += () => retrieved.Set();
            return discovery;
        }

        [Fact]
        public void QueryingWithoutAFirmwareVersionFailsAlsoWithoutANotificationHandler()
        {
            // No query has run yet, so the engine must report querying as not successful; its
            // second argument is null.
            using (ProgrammingEngine engine = new ProgrammingEngine(Plan("LEADER", "1350"), null, new IStation[0]))
            {
                Assert.False(engine.WasQueryingSuccessful());
            }
        }

        [Fact]
        public void DiscoveryFindsTheRadioAndReadsItsFirmwareAndBatteryOnlyWithItsPassword()
        {
            using (Radio radio = new Radio("424270", "/dev/ttyS84", "/dev/ttyS85"))
            using (SPRPortCollection ports = new SPRPortCollection())
            {
                SPRPort found;
                AutoResetEvent retrieved = new AutoResetEvent(false);
                DiscoveryEngine discovery = Discovery(radio, ports, retrieved, out found);

                // With a wrong password the run still ends and raises the event, but the port
                // stays unauthenticated and its battery reads "unknown".
                discovery.SprPassword = "wrong";
                discovery.AuthenticateAndIdentifyRadios();
                Assert.True(retrieved.WaitOne(30000));
                Assert.False(found.IsAuthenticated);
                Assert.Equal("unknown", found.BatteryLevel);

                // a run has ended once its session is cleaned up (the engine is not identifying radios)
                Assert.True(SpinWait.SpinUntil(() => !discovery.IsIdentifyingSprs(), 30000));
                // No --firmware or --battery arguments are passed to this radio, so the expected
                // version and "90%" are what SprRadio reports without them. RoleId is empty
                // because nothing has been programmed.
                discovery.SprPassword = "secret";
                discovery.AuthenticateAndIdentifyRadios();
                Assert.True(retrieved.WaitOne(30000));
                Assert.True(found.IsAuthenticated);
                Assert.Equal("424270", found.SerialNumber);
                Assert.Equal("SPR_CTRL_SW_07_04_00", found.FirmwareVersion);
                Assert.Equal("90%", found.BatteryLevel);
                Assert.Equal(string.Empty, found.RoleId);
                Assert.True(SpinWait.SpinUntil(() => !discovery.IsIdentifyingSprs(), 30000));
                discovery.Dispose();
            }
        }

        [Fact]
        public void DiscoverySignsInWithAPasswordHoldingXmlCharacters()
        {
            // The password holds "&", "<" and ">", all of which must be escaped inside XML.
            // Sign-in succeeds only if the engine escapes them on the way to the radio.
            using (Radio radio = new Radio("424290", "/dev/ttyS86", "/dev/ttyS87", "R&D<1>"))
            using (SPRPortCollection ports = new SPRPortCollection())
            {
                SPRPort found;
                AutoResetEvent retrieved = new AutoResetEvent(false);
                DiscoveryEngine discovery = Discovery(radio, ports, retrieved, out found);

                discovery.SprPassword = "R&D<1>";
                discovery.AuthenticateAndIdentifyRadios();
                Assert.True(retrieved.WaitOne(30000));
                Assert.True(found.IsAuthenticated);
                Assert.True(SpinWait.SpinUntil(() => !discovery.IsIdentifyingSprs(), 30000));
                discovery.Dispose();
            }
        }

        /// <summary>
        /// Programs the radio as a person does: only its port checked, Program, the password, then
        /// waits for the end of the run; returns the dialog's status line.
        /// </summary>
        private static string ProgramThroughDialog(ProgrammingDialog dialog, string portName, string password)
        {
            // The dialog has a single status label, and the Program button is found by its text.
            Label status = RF7800SHost.All(dialog).OfType<Label>().Single();
            Button program = RF7800SHost.All(dialog).OfType<Button>().Single(button => button.Text == "Program");
            // the run's result is the first status line set once Program is enabled again (a refused sign-in can end
            // the run before a poll sees the button disabled)
            string result = null;
            // Records the first status text set while Program is enabled, and the null check keeps
            // that first one. A refused sign-in can end a run too quickly for polling to catch the
            // button disabled.
            EventHandler ended = delegate { if (program.Enabled && result == null) result = status.Text; };
            dialog.BeginInvoke((MethodInvoker)delegate
            {
                // The handler is attached on the dialog's thread, before the click, so no status
                // change is missed.
                status.TextChanged += ended;
                foreach (ListViewItem item in RF7800SHost.All(dialog).OfType<ListView>().Single().Items)
                {
                    // Checks only the item for this port and unchecks every other one.
                    item.Checked = item.Text == portName;
                }
                // BeginInvoke is used because the click opens the modal password dialog.
                RF7800SHost.All(dialog).OfType<Button>().Single(button => button.Text == "Program").PerformClick();
            });
            SPRPasswordDlg passwordDlg = RF7800SHost.Find(() => Application.OpenForms.OfType<SPRPasswordDlg>().FirstOrDefault());
            // BeginInvoke again, so this thread can go on to wait for the result while the run
            // starts.
            passwordDlg.BeginInvoke((MethodInvoker)delegate
            {
                passwordDlg.Password = password;
                RF7800SHost.All(passwordDlg).OfType<Button>().Single().PerformClick();
            });
            // Polls until the handler has set the result, using Find's default limit of 60
            // seconds.
            RF7800SHost.Find(() => result);
            // Detaching the handler keeps a later call from sharing it.
            dialog.Invoke((MethodInvoker)delegate { status.TextChanged -= ended; });
            return result;
        }

        [Fact]
        public void PlanIsProgrammedIntoTheRadioThroughTheDialogAndAWrongPasswordStopsIt()
        {
            Station station = new Station { Name = "LEADER" };
            using (Radio radio = new Radio("424280", "/dev/ttyS82", "/dev/ttyS83"))
            {
                // Program shows its dialog modally, so it runs on a separate STA thread that the
                // test drives.
                Thread programmer = new Thread(() => RF7800SProgrammer.Instance.Program(station, Plan(station.Name, "1350"), null, new IStation[] { station }));
                programmer.SetApartmentState(ApartmentState.STA);
                programmer.Start();
                ProgrammingDialog dialog = RF7800SHost.Find(() => Application.OpenForms.OfType<ProgrammingDialog>().FirstOrDefault(form => form.IsHandleCreated));
                // Waits until the dialog's port list has at least one item before checking one.
                RF7800SHost.Find(() => (string)dialog.Invoke((Func<string>)(() => RF7800SHost.All(dialog).OfType<ListView>().Single().Items.Count > 0 ? "listed" : null)));

                // A wrong password ends the run with an authentication failure. The radio logs the
                // refusal, and no line starts with "type 16:", the prefix of the fill download
                // checked below, so nothing was sent.
                string refused = ProgramThroughDialog(dialog, radio.PortName, "wrong");
                Assert.StartsWith("Programming failed. Authentication failed.", refused);
                List<string> lines = radio.Lines();
                Assert.Contains("type 32: result 1, wrong user name or password", lines);
                Assert.DoesNotContain(lines, line => line.StartsWith("type 16:"));
                // the engine shuts its session down after the failure is shown
                Thread.Sleep(2000);

                // With the right password, each download from the transform test shows in the log.
                // The fill, keys, cam vector and role arrive, then the type 39 request, then the
                // restart line.
                string programmed = ProgramThroughDialog(dialog, radio.PortName, "secret");
                Assert.Equal("Programming completed successfully.", programmed);
                lines = radio.Lines();
                Assert.Contains(lines, line => line.StartsWith("type 16: result 0, radio-fill: 1 entries"));
                Assert.Contains(lines, line => line.StartsWith("type 17: result 0, radio-keys: 1 entries"));
                Assert.Contains(lines, line => line.StartsWith("type 53: result 0, cam-vector: 1 entries"));
                Assert.Contains(lines, line => line.StartsWith("type 21: result 0, role: 4 entries"));
                Assert.Contains(lines, line => line.StartsWith("type 39: result 0"));
                Assert.Contains("RST: restarted, signed out, async reports off", lines);

                // Closing the dialog lets Program return, and the join checks that its thread
                // ends.
                dialog.Invoke((MethodInvoker)dialog.Close);
                Assert.True(programmer.Join(20000));
            }
        }
    }
}
