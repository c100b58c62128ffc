// Stands in for the SPR radio: the radio's side of the protocol that TorteMex.SUS.Communication
// and the programming library's SPRProtocol (its <ProtocolInfo> messages) frame (8-byte header of
// type code, payload length, destination and source, 16-bit little-endian; sequenced segments for
// fill, keys, role, CAM, sounds and firmware; ACK, WAIT and NACK), with the state the radio keeps:
// sign-in, fill, keys, role, CAM, sounds, firmware version, battery, GPS and the async
// status reports that are switched on. Every answer is made from the request and that state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace SprRadio
{
    internal sealed class RadioDevice
    {
        // Type codes on the wire.
        private const ushort ACK = 0, RESP = 1, WAIT = 2, NACK = 3, FILL = 16, KEY = 17, AUDO = 19, ROLE = 21,
            UPLD = 22, FIRM = 23, CAM = 53, AUTH = 32, STRQ = 33, STAT = 35, BTRQ = 36, BIT = 37, RST = 38, CHK = 39,
            SARQ = 48, EXT_SA = 49, SA = 52;
        private const ushort HostAsyncSA = 0x201, HostAsyncStatus = 0x202, SAProcessor = 0x00E, RadioStatusMgr = 0x011;
        // The radio's own SA report goes to the host this often (the host's GPS poll with a good fix).
        private static readonly TimeSpan SituationReportInterval = TimeSpan.FromSeconds(6);
        // Result codes of a RESP.
        private const int OK = 0, AuthenticationError = 1, ParseError = 4, RoleIDError = 5;
        // A sequenced segment of this payload length has more segments after it; it carries 4086 data bytes.
        private const int FullSegment = 4088, SegmentData = 4086;
        private const int DesignCapacity = 3250;

        private readonly object stateLock = new object();
        private readonly string user, password, serial;
        private readonly int startBattery;
        private readonly double latitude, longitude;
        private readonly DateTime started = DateTime.UtcNow;
        private DateTime powerOn;
        private string firmwareVersion, powerOnBitResult;
        private bool signedIn;
        private XmlDocument fill, keys, role, cam;
        private string fillDetails = string.Empty, keyDetails = string.Empty, roleDetails = string.Empty;
        private readonly Dictionary<ushort, byte[]> sounds = new Dictionary<ushort, byte[]>();
        private DateTime transmittingUntil;
        // Async report types switched on, with the report last sent for each.
        private readonly Dictionary<string, string> reported = new Dictionary<string, string>();
        // When the radio's own SA report was last sent unasked, and with which GPS fix.
        private DateTime situationSent;
        private bool situationFix;
        // Held while a request is handled, so an SA report sent unasked does not fall between an upload's segments.
        private readonly object hostLock = new object();

        // The sequenced download being received.
        private MemoryStream pending;
        private Frame pendingFrame;
        private ushort pendingSequence;

        public RadioDevice(string user, string password, string serial, string firmwareVersion, int battery, double latitude, double longitude)
        {
            this.user = user;
            this.password = password;
            this.serial = serial;
            this.firmwareVersion = firmwareVersion;
            this.startBattery = battery;
            this.latitude = latitude;
            this.longitude = longitude;
            Restart();
        }

        public void Serve(SerialLink host, SerialLink asyncStatus)
        {
            Thread reporter = new Thread(() => Report(host, asyncStatus));
            reporter.IsBackground = true;
            reporter.Start();

            while (true)
            {
                try
                {
                    // A full-size last segment is known to be the last one only by the silence after it.
                    Frame frame = ReadFrame(host, pending == null ? Timeout.Infinite : 1000);
                    lock (hostLock)
                    {
                        if (frame == null)
                        {
                            FinishDownload(host);
                        }
                        else
                        {
                            Handle(host, frame);
                        }
                    }
                }
                catch (InvalidDataException e)
                {
                    Log("out of step ({0}): received data dropped", e.Message);
                    host.Discard();
                    pending = null;
                }
            }
        }

        private void Handle(SerialLink host, Frame frame)
        {
            switch (frame.Type)
            {
                case FILL:
                case KEY:
                case AUDO:
                case ROLE:
                case FIRM:
                case CAM:
                    ReceiveSegment(host, frame);
                    break;
                case ACK:
                case RESP:
                case NACK:
                    // The program's answers outside an upload need nothing.
                    break;
                case SA:
                    lock (stateLock)
                    {
                        // In this stub the SA payload is only counted and logged. Nothing goes out
                        // on a net, unlike a real radio, which transmits it. The only trace is
                        // tx_status in the "info" report, which reads true for the next two
                        // seconds.
                        transmittingUntil = DateTime.UtcNow.AddSeconds(2);
                    }
                    Log("SA: {0} bytes sent on the net", frame.Payload.Length);
                    break;
                case RST:
                    Restart();
                    Log("RST: restarted, signed out, async reports off");
                    break;
                case AUTH:
                case STRQ:
                case BTRQ:
                case CHK:
                case UPLD:
                case SARQ:
                    Reply(host, frame, ACK, new byte[0]);
                    Answer(host, frame);
                    break;
                default:
                    Log("type {0} not known: NACK", frame.Type);
                    Reply(host, frame, NACK, new byte[0]);
                    break;
            }
        }

        private void Answer(SerialLink host, Frame frame)
        {
            XmlDocument request = ParseXml(frame.Payload);
            if (frame.Type == AUTH)
            {
                XmlElement credentials = request == null ? null : request.SelectSingleNode("/auth/username") as XmlElement;
                bool match = credentials != null && credentials.GetAttribute("name") == user && credentials.GetAttribute("pass") == password;
                lock (stateLock)
                {
                    signedIn = match;
                }
                Respond(host, frame, match ? OK : AuthenticationError, match ? "signed in" : "wrong user name or password");
                return;
            }
            if (!SignedIn())
            {
                Respond(host, frame, AuthenticationError, "not signed in");
                return;
            }

            switch (frame.Type)
            {
                case STRQ:
                    XmlElement element = request == null ? null : request.SelectSingleNode("/status/request") as XmlElement;
                    string type = element == null ? string.Empty : element.GetAttribute("type");
                    string report = element == null ? string.Empty : element.GetAttribute("report");
                    XElement status = BuildStatus(type);
                    if (status == null || (report != "now" && report != "on" && report != "off"))
                    {
                        Respond(host, frame, ParseError, "no status " + type + " " + report);
                    }
                    else if (report == "now")
                    {
                        Reply(host, frame, STAT, Utf8(status));
                    }
                    else
                    {
                        lock (stateLock)
                        {
                            if (report == "on")
                            {
                                reported[type] = null;
                            }
                            else
                            {
                                reported.Remove(type);
                            }
                        }
                        Respond(host, frame, OK, type + " reports " + report);
                    }
                    break;
                case BTRQ:
                    XmlElement test = request == null ? null : request.SelectSingleNode("//test") as XmlElement;
                    XElement results = SelfTest(test == null ? "all" : test.GetAttribute("type"));
                    Log("BTRQ: self-test {0}", results.Descendants("result").First().Value);
                    Reply(host, frame, BIT, Utf8(results));
                    break;
                case CHK:
                    lock (stateLock)
                    {
                        Respond(host, frame, fill == null ? ParseError : OK, fill == null ? "no fill loaded" : fillDetails);
                    }
                    break;
                case UPLD:
                    XmlElement file = request == null ? null : request.SelectSingleNode("/upload/file") as XmlElement;
                    Upload(host, frame, file == null ? string.Empty : file.GetAttribute("type"));
                    break;
                case SARQ:
                    Reply(host, frame, EXT_SA, SituationReport());
                    Respond(host, frame, OK, "SA data sent");
                    break;
            }
        }

        private void ReceiveSegment(SerialLink host, Frame frame)
        {
            if (frame.Payload.Length < 2)
            {
                throw new InvalidDataException("segment without sequence number");
            }
            ushort sequence = BitConverter.ToUInt16(frame.Payload, 0);
            if (pending != null && (frame.Type != pendingFrame.Type || sequence != pendingSequence + 1))
            {
                Log("type {0} segment {1} out of order: NACK", frame.Type, sequence);
                pending = null;
                Reply(host, frame, NACK, new byte[0]);
                return;
            }
            if (pending == null)
            {
                pending = new MemoryStream();
                pendingFrame = frame;
            }
            pending.Write(frame.Payload, 2, frame.Payload.Length - 2);
            pendingSequence = sequence;

            bool last = frame.Payload.Length < FullSegment;
            if (last && frame.Type == FIRM)
            {
                // Writing the image to flash takes a while: the program is told to wait (seconds).
                Reply(host, frame, WAIT, Words(2, 0));
                // The wait is a fixed one-second pause here, and no image is written anywhere.
                // FinishDownload keeps only the NN.NN.NN version text it finds in the data as the
                // new firmwareVersion, unlike a real radio, which installs the image it receives.
                Thread.Sleep(1000);
            }
            Reply(host, frame, ACK, Words(frame.Type, sequence));
            if (last)
            {
                FinishDownload(host);
            }
        }

        private void FinishDownload(SerialLink host)
        {
            byte[] data = pending.ToArray();
            Frame frame = pendingFrame;
            pending = null;
            if (!SignedIn())
            {
                Respond(host, frame, AuthenticationError, "not signed in");
                return;
            }

            int code = OK;
            string text;
            lock (stateLock)
            {
                if (frame.Type == AUDO)
                {
                    // 2-byte sound type, 2-byte data length, then the samples.
                    int length = data.Length >= 4 ? BitConverter.ToInt16(data, 2) : -1;
                    if (length != data.Length - 4)
                    {
                        code = ParseError;
                        text = "sound length " + length + " does not match " + (data.Length - 4) + " bytes received";
                    }
                    else
                    {
                        ushort type = BitConverter.ToUInt16(data, 0);
                        sounds[type] = data.Skip(4).ToArray();
                        text = "sound " + type + " stored, " + sounds.Count + " sounds held";
                    }
                }
                else if (frame.Type == FIRM)
                {
                    Match version = Regex.Match(Encoding.ASCII.GetString(data), @"\d\d\.\d\d\.\d\d");
                    code = version.Success ? OK : ParseError;
                    text = version.Success ? "firmware " + version.Value + " installed" : "firmware image names no version";
                    if (version.Success)
                    {
                        firmwareVersion = version.Value;
                    }
                }
                else
                {
                    XmlDocument document = ParseXml(data);
                    string roleId = frame.Type == ROLE ? Attribute(document, "//id", "name") : null;
                    if (document == null)
                    {
                        code = ParseError;
                        text = "not XML";
                    }
                    else if (roleId == string.Empty)
                    {
                        code = RoleIDError;
                        text = "role has no id";
                    }
                    else
                    {
                        text = string.Format("{0}: {1} entries, {2} bytes, loaded {3:u}", document.DocumentElement.Name,
                            document.DocumentElement.ChildNodes.OfType<XmlElement>().Count(), data.Length, DateTime.UtcNow);
                        if (frame.Type == FILL)
                        {
                            fill = document;
                            fillDetails = text;
                        }
                        else if (frame.Type == KEY)
                        {
                            keys = document;
                            keyDetails = text;
                        }
                        else if (frame.Type == CAM)
                        {
                            cam = document;
                        }
                        else
                        {
                            role = document;
                            roleDetails = text;
                        }
                    }
                }
            }
            Respond(host, frame, code, text);
        }

        /// <summary>
        /// Sends the fill or role held (without a signature that came with it) in segments, each
        /// acknowledged by the program, which then sends its own RESP for the whole.
        /// </summary>
        private void Upload(SerialLink host, Frame frame, string type)
        {
            string xml = null;
            lock (stateLock)
            {
                if (type == "fill")
                {
                    xml = fill != null ? fill.DocumentElement.OuterXml : "<radio-fill />";
                }
                else if (type == "role")
                {
                    xml = role != null ? role.DocumentElement.OuterXml : new XElement("role", new XElement("id", new XAttribute("name", string.Empty)),
                        new XElement("echelon", new XAttribute("id", string.Empty)), new XElement("config-id", new XAttribute("name", string.Empty))).ToString(SaveOptions.DisableFormatting);
                }
            }
            if (xml == null)
            {
                Respond(host, frame, ParseError, "no upload of " + type);
                return;
            }

            // A last segment must be shorter than a full one: whitespace after the XML sees to that.
            byte[] data = Encoding.UTF8.GetBytes(xml);
            if (data.Length % SegmentData == 0)
            {
                data = Encoding.UTF8.GetBytes(xml + "\n");
            }
            ushort sequence = 0;
            for (int offset = 0; offset < data.Length; offset += SegmentData)
            {
                int count = Math.Min(SegmentData, data.Length - offset);
                byte[] payload = new byte[count + 2];
                Buffer.BlockCopy(Words(++sequence), 0, payload, 0, 2);
                Buffer.BlockCopy(data, offset, payload, 2, count);
                Reply(host, frame, type == "fill" ? FILL : ROLE, payload);
                Frame answer = ReadFrame(host, 5000);
                if (answer == null || answer.Type != ACK)
                {
                    Log("UPLD {0}: segment {1} not acknowledged, upload stopped", type, sequence);
                    return;
                }
            }
            // A program may answer the whole with its own RESP; one that does not goes on with its next request.
            Frame result = ReadFrame(host, 5000);
            Log("UPLD {0}: {1} bytes in {2} segments, program answered {3}", type, data.Length, sequence,
                result == null || result.Type != RESP ? "nothing" : Encoding.UTF8.GetString(result.Payload));
            if (result != null && result.Type != RESP)
            {
                Handle(host, result);
            }
        }

        private XElement BuildStatus(string type)
        {
            lock (stateLock)
            {
                XElement status = new XElement("status", new XElement("request", new XAttribute("type", type)));
                int level = BatteryLevel();
                int satellites = Satellites();
                XmlElement net = fill == null ? null : fill.SelectSingleNode("//net") as XmlElement;
                switch (type)
                {
                    case "radio":
                        status.Add(new XElement("serial_num", serial),
                            new XElement("control_software_version", "SPR_CTRL_SW_" + firmwareVersion.Replace('.', '_')));
                        break;
                    case "mission":
                        status.Add(new XElement("role_id", Attribute(role, "//id", "name")),
                            new XElement("echelon_id", Attribute(role, "//echelon", "id")),
                            new XElement("fill_file_details", fillDetails),
                            new XElement("key_file_details", keyDetails),
                            new XElement("role_file_details", roleDetails),
                            new XElement("power_on_bit_results", new XElement("result", powerOnBitResult)));
                        break;
                    case "keyline":
                        status.Add(new XElement("key_file_details", keyDetails));
                        break;
                    case "battery":
                        int capacity = DesignCapacity * level / 100;
                        status.Add(new XElement("li_ion",
                            new XElement("id", "LI" + serial),
                            new XElement("temperature", 25),
                            new XElement("nominal_available_capacity", capacity),
                            new XElement("compensated_available_capacity", capacity),
                            new XElement("design_capacity", DesignCapacity),
                            new XElement("last_discharge", DesignCapacity - capacity),
                            new XElement("voltage", 6 + 2 * level / 100),
                            new XElement("status", level <= 10 ? "critical" : level <= 30 ? "low" : "ok")));
                        break;
                    case "net_change":
                        string width = Attribute(net, "band", "width");
                        string frequency = Attribute(net, "freq/primary", "freq") + Attribute(net, "freq/rx", "freq");
                        string power = Attribute(net, "power", "level");
                        status.Add(new XElement("net_name", net == null ? string.Empty : net.GetAttribute("name")),
                            new XElement("beacon_mode", "false"),
                            new XElement("channel_disabled", net == null ? "true" : "false"),
                            new XElement("frequency", frequency == string.Empty ? "0" : frequency),
                            new XElement("bandwidth", width),
                            new XElement("radio_mode", width.StartsWith("wide", StringComparison.OrdinalIgnoreCase) ? "tdma" : "fixed"),
                            new XElement("covert", "false"),
                            new XElement("plain_text", Attribute(net, "key", "tag") == string.Empty ? "true" : "false"),
                            new XElement("power", power == string.Empty ? "0" : power));
                        break;
                    case "info":
                        // In this stub the signal strength is a fixed 5 whenever the loaded fill
                        // names a net, and 0 otherwise. rx_status and vox_triggered are always
                        // "false". A real radio reports these from its receiver.
                        status.Add(new XElement("signal_strength", net == null ? 0 : 5),
                            new XElement("tx_status", DateTime.UtcNow < transmittingUntil ? "true" : "false"),
                            new XElement("rx_status", "false"),
                            new XElement("vox_triggered", "false"));
                        break;
                    case "gps":
                        status.Add(new XElement("space_vehicle_info", Enumerable.Range(1, 8).Select(prn =>
                                new XElement("satellite", new XAttribute("prn", prn), new XAttribute("cno", prn <= satellites ? 30 + prn : 0)))),
                            new XElement("gps_fix", new XAttribute("value", satellites >= 4 ? 3 : satellites == 3 ? 2 : 1)),
                            new XElement("position", new XAttribute("lat", latitude), new XAttribute("lon", longitude)));
                        break;
                    default:
                        return null;
                }
                return status;
            }
        }

        private XElement SelfTest(string type)
        {
            lock (stateLock)
            {
                List<XElement> tests = new List<XElement>
                {
                    Test("battery", BatteryLevel() > 10, "charge", BatteryLevel() + "%"),
                    Test("gps", Satellites() >= 4, "satellites", Satellites().ToString()),
                    Test("fill", fill != null, "fill", "no fill loaded"),
                    Test("keys", keys != null, "keys", "no keys loaded")
                };
                tests.RemoveAll(test => type != "all" && (string)test.Attribute("type") != type);
                bool pass = tests.All(test => (string)test.Attribute("result") == "pass");
                return new XElement("user-bit", new XElement("spr-self-test", new XElement("bit", new XAttribute("version", "1"),
                    new XElement("result", pass ? "pass" : "fail"), tests)));
            }
        }

        private static XElement Test(string type, bool pass, string detail, string value)
        {
            XElement test = new XElement("test", new XAttribute("type", type), new XAttribute("version", "1"), new XAttribute("result", pass ? "pass" : "fail"));
            if (!pass)
            {
                test.Add(new XElement("failure", new XAttribute("description", type + " check failed"),
                    new XElement("detail", new XAttribute("name", detail), value)));
            }
            return test;
        }

        /// <summary>
        /// The radio's own SA report: a 27-byte header (report length, serial number, UTC seconds,
        /// GPS fix) followed by an NMEA RMC sentence of its position.
        /// </summary>
        private byte[] SituationReport()
        {
            DateTime now = DateTime.UtcNow;
            bool fix = Satellites() >= 4;
            string body = string.Format(CultureInfo.InvariantCulture, "GPRMC,{0:HHmmss},{1},{2},{3},{4},{5},0.0,0.0,{0:ddMMyy},,",
                now, fix ? "A" : "V", NmeaAngle(latitude, 2), latitude >= 0 ? "N" : "S", NmeaAngle(longitude, 3), longitude >= 0 ? "E" : "W");
            string sentence = "$" + body + "*" + body.Aggregate(0, (sum, c) => sum ^ c).ToString("X2") + "\r\n";

            byte[] report = new byte[27 + sentence.Length];
            Buffer.BlockCopy(Words((ushort)report.Length), 0, report, 0, 2);
            Encoding.ASCII.GetBytes(serial.PadRight(16).Substring(0, 16), 0, 16, report, 2);
            Buffer.BlockCopy(BitConverter.GetBytes((long)(now - new DateTime(1970, 1, 1)).TotalSeconds), 0, report, 18, 8);
            report[26] = (byte)(fix ? 3 : 0);
            Encoding.ASCII.GetBytes(sentence, 0, sentence.Length, report, 27);
            return report;
        }

        private static string NmeaAngle(double value, int degreeDigits)
        {
            double angle = Math.Abs(value);
            int degrees = (int)angle;
            return degrees.ToString(new string('0', degreeDigits)) + ((angle - degrees) * 60).ToString("00.0000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sends each switched-on status report on the async port whenever it changes, and, while
        /// signed in, the radio's own SA report on the host port (to the host's SA address, which the
        /// program reads there at any time) when its GPS fix changes and every few seconds.
        /// </summary>
        private void Report(SerialLink host, SerialLink asyncStatus)
        {
            while (true)
            {
                Thread.Sleep(1000);
                lock (hostLock)
                {
                    bool fix = Satellites() >= 4;
                    if (SignedIn() && pending == null && (fix != situationFix || DateTime.UtcNow - situationSent >= SituationReportInterval))
                    {
                        situationSent = DateTime.UtcNow;
                        situationFix = fix;
                        Send(host, EXT_SA, HostAsyncSA, SAProcessor, SituationReport());
                    }
                }
                List<string> types;
                lock (stateLock)
                {
                    types = reported.Keys.ToList();
                }
                foreach (string type in types)
                {
                    string xml = BuildStatus(type).ToString(SaveOptions.DisableFormatting);
                    bool changed;
                    lock (stateLock)
                    {
                        string last;
                        changed = reported.TryGetValue(type, out last) && last != xml;
                        if (changed)
                        {
                            reported[type] = xml;
                        }
                    }
                    if (changed)
                    {
                        Send(asyncStatus, STAT, HostAsyncStatus, RadioStatusMgr, Encoding.UTF8.GetBytes(xml));
                    }
                }
            }
        }

        private void Restart()
        {
            lock (stateLock)
            {
                signedIn = false;
                reported.Clear();
                pending = null;
                powerOn = DateTime.UtcNow;
                powerOnBitResult = BatteryLevel() > 10 ? "pass" : "fail";
            }
        }

        private bool SignedIn()
        {
            lock (stateLock)
            {
                return signedIn;
            }
        }

        // Drains 1 % every two minutes from the charge the radio was started with.
        private int BatteryLevel()
        {
            // In this stub the charge depends only on time since the object was made: started at
            // 90, it reads 85 after ten minutes and never goes below 0. A real radio reads its
            // charge from its battery. RST does not reset it, because it counts from started, not
            // powerOn.
            return Math.Max(0, startBattery - (int)(DateTime.UtcNow - started).TotalMinutes / 2);
        }

        // One more satellite every three seconds after power-on, up to eight.
        private int Satellites()
        {
            // In this stub the satellite count depends only on time since power-on, which RST
            // resets. It is 0 just after a restart, reaches 4 (enough for a fix in the GPS and SA
            // reports) at 12 seconds, and stays at 8 from 24 seconds on. A real receiver's count
            // depends on what it actually hears.
            return Math.Min(8, (int)(DateTime.UtcNow - powerOn).TotalSeconds / 3);
        }

        private static string Attribute(XmlNode node, string path, string attribute)
        {
            XmlElement element = node == null ? null : node.SelectSingleNode(path) as XmlElement;
            return element == null ? string.Empty : element.GetAttribute(attribute);
        }

        /// <summary>
        /// Parses the XML in a payload; a signed file's text around the document is skipped.
        /// </summary>
        private static XmlDocument ParseXml(byte[] data)
        {
            string text = Encoding.UTF8.GetString(data);
            int start = text.IndexOf('<');
            int end = text.LastIndexOf('>');
            if (start < 0 || end < start)
            {
                return null;
            }
            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(text.Substring(start, end - start + 1));
                return document;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        private static void Respond(SerialLink host, Frame frame, int code, string text)
        {
            // A request done is answered "Succeeded"; the details stay in the log.
            Log("type {0}: result {1}, {2}", frame.Type, code, text);
            Reply(host, frame, RESP, Utf8(new XElement("response", new XElement("result", new XAttribute("code", code),
                new XAttribute("string", code == OK ? "Succeeded" : text)))));
        }

        private static void Reply(SerialLink link, Frame frame, ushort type, byte[] payload)
        {
            Send(link, type, frame.Source, frame.Destination, payload);
        }

        private static void Send(SerialLink link, ushort type, ushort destination, ushort source, byte[] payload)
        {
            byte[] message = new byte[8 + payload.Length];
            Buffer.BlockCopy(Words(type, (ushort)payload.Length, destination, source), 0, message, 0, 8);
            Buffer.BlockCopy(payload, 0, message, 8, payload.Length);
            link.Write(message);
        }

        private static Frame ReadFrame(SerialLink link, int timeout)
        {
            byte[] header = link.Read(8, timeout);
            if (header == null)
            {
                return null;
            }
            Frame frame = new Frame();
            frame.Type = BitConverter.ToUInt16(header, 0);
            frame.Destination = BitConverter.ToUInt16(header, 4);
            frame.Source = BitConverter.ToUInt16(header, 6);
            int length = BitConverter.ToUInt16(header, 2);
            frame.Payload = length <= FullSegment + 8 ? link.Read(length, 2000) : null;
            if (frame.Payload == null)
            {
                throw new InvalidDataException("type " + frame.Type + ", length " + length);
            }
            return frame;
        }

        private static byte[] Words(params ushort[] words)
        {
            return words.SelectMany(word => BitConverter.GetBytes(word)).ToArray();
        }

        private static byte[] Utf8(XElement element)
        {
            return Encoding.UTF8.GetBytes(element.ToString(SaveOptions.DisableFormatting));
        }

        private static void Log(string format, params object[] args)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + string.Format(format, args));
        }

        private sealed class Frame
        {
            public ushort Type;
            public ushort Destination;
            public ushort Source;
            public byte[] Payload;
        }
    }
}
