/*
 * Simulates a radio: status, fill and test-result calls return sample XML loaded from the
 * project's resources, and several calls just sleep to imitate device delay. Connect sets a
 * private connected flag and starts a background thread that ticks about once a second, edits its
 * own copies of the sample documents on fixed schedules and raises RadioStatusUpdate for each
 * change. Disconnect clears the flag and waits for that thread to end. Connect must therefore come
 * before Disconnect, and the two must alternate.
 */
using System;
using System.Xml;
using System.Threading;
using System.Runtime.CompilerServices;

using TorteMex.SUS.Utility;

using TorteMex.SUS.Communication;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.Status;


namespace TorteMex.SUS.Radio
{
    public class SPRDummyRadio : SPRRadio
    {
        /// <summary>
        /// Created in the constructor, and created again by Connect when a previous run has
        /// finished.
        /// </summary>
        private Thread asyncStatusThread;
        /// <summary>
        /// Backing delegate for RadioStatusUpdate. The Synchronized add and remove lock on this
        /// instance, so handlers can be attached from any thread while the generator thread is
        /// raising events.
        /// </summary>
        private EventHandler<RadioStatusEventArgs> radioStatusUpdate;
        public override event EventHandler<TorteMex.SUS.Interfaces.Status.RadioStatusEventArgs> RadioStatusUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                radioStatusUpdate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                radioStatusUpdate -= value;
            }
        }

        public override bool Authenticated
        {
            get { return true; }
        }

        public override string ConfigID
        {
            get { return "SampleStationType"; }
        }

        /// <summary>
        /// Always returns true, whether or not Connect has been called; the private connected field
        /// below is separate and only controls the generator loop.
        /// </summary>
        public override bool Connected
        {
            get { return true; }
        }

        public override string EchelonID
        {
            get { return "Sample\\Echelon\\ID"; }
        }

        public override string RoleID
        {
            get { return "SampleRoleID"; }
        }

        public override XmlNode TestResults
        {
            get
            {
                //create a data object and load its value from the sample resource
                XmlDocument testResultsData = new XmlDocument();
                // Each read parses the resource into a new document, so callers can change the
                // result without affecting later reads.
                testResultsData.LoadXml(Properties.Resources.SampleBitResponse);

                return testResultsData;
            }
        }

        /// <summary>
        /// Written by Connect and Disconnect on the caller's thread and read by
        /// AsyncStatusGenerator on its own thread as the loop's stop condition.
        /// </summary>
        private bool connected = false;

        public SPRDummyRadio()
        {
            connected = false;

            // The thread is only created here, not started; Connect starts it.
            asyncStatusThread = new Thread(AsyncStatusGenerator);
        }

        public override XmlNode Status(StatusRequestType reqType)
        {
            XmlDocument statusPacket = new XmlDocument();

            // Every call parses a fresh document, separate from the ones the generator edits, so
            // returned packets always show the resource's initial values rather than the latest
            // simulated ones.
            switch (reqType)
            {
                case StatusRequestType.Battery:

                    statusPacket.LoadXml(Properties.Resources.SampleBatteryStatus);

                    break;
                case StatusRequestType.Info:

                    statusPacket.LoadXml(Properties.Resources.SampleInfoStatus);

                    break;
                case StatusRequestType.Mission:

                    statusPacket.LoadXml(Properties.Resources.SampleMissionStatus);

                    break;
                case StatusRequestType.NetChange:

                    statusPacket.LoadXml(Properties.Resources.SampleNetChangeStatus);

                    break;
                // Any request type not listed above gets the net change sample.
                default:

                    statusPacket.LoadXml(Properties.Resources.SampleNetChangeStatus);

                    break;
            }

            return statusPacket;
        }

        public override void AsyncStatus(bool on)
        {
            //do nothing
        }

        public override void Authenticate(string userName, string password)
        {
            //do nothing
        }

        public override void CheckFill()
        {
            // Blocks the calling thread for 5 seconds to imitate the device's delay.
            Thread.Sleep(5000);
        }

        public override bool Connect(string hostControlPortName, string asyncStatusPortName)
        {
            connected = true;

            // A finished thread cannot be restarted, so a new one is created after Disconnect.
            if ((asyncStatusThread.ThreadState & ThreadState.Stopped) != 0)
                asyncStatusThread = new Thread(AsyncStatusGenerator);
            // Thread.Start throws ThreadStateException on a thread that is already running, so
            // Connect may only be called again after Disconnect.
            asyncStatusThread.Start();

            return connected;
        }

        public override void Disconnect()
        {
            connected = false;

            // Blocks until the loop sees connected set to false. That can take up to one second of
            // sleep plus any handlers still running in the current tick. Join on a thread that was
            // never started throws ThreadStateException, so this needs a prior Connect.
            asyncStatusThread.Join();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override XmlNode GetFill()
        {
            XmlDocument responseData = new XmlDocument();

            responseData.LoadXml(Properties.Resources.SampleFill);

            Thread.Sleep(5000);

            return responseData;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Keys(XmlNode keysNode)
        {
            Thread.Sleep(5000);
        }

        public override void RequestSAData()
        {
            //do nothing
        }

        public override void Reset()
        {
            //do nothing
        }

        public override void Role(XmlNode roleNode)
        {
            // Imitates a 3-second device delay.
            Thread.Sleep(3000);
        }

        public override void SendSA(byte[] saData)
        {
            //do nothing
        }

        public override void SetFill(XmlNode fillNode)
        {
            Thread.Sleep(5000);
        }

        public override void SetFirmware(byte[] firmwareBytes)
        {
            //do nothing
        }

        public override void SetSound(ushort type, byte[] soundData)
        {
            //do nothing
        }

        public override string ToString()
        {
            return base.ToString();
        }

        public override void BeaconChanged()
        {
            base.BeaconChanged();
        }

        /// <summary>
        /// Generates status events while connected.
        /// </summary>
        private void AsyncStatusGenerator()
        {
            // Counts one-second ticks since the thread started; each schedule below fires when a
            // remainder of this count is zero.
            int iterationCount = 0;

            // set up default battery status
            XmlDocument batteryDoc = new XmlDocument();
            batteryDoc.LoadXml(Properties.Resources.SampleBatteryStatus);
            // The XPath must match the sample resource. Otherwise it yields null, the InnerText
            // read throws, and the generator thread ends.
            XmlElement batteryElem = batteryDoc.SelectSingleNode("status/aa_pack/status") as XmlElement;
            String nextBatteryStatusValue = batteryElem.InnerText;

            // set up default info packet
            XmlDocument infoDoc = new XmlDocument();
            infoDoc.LoadXml(Properties.Resources.SampleInfoStatus);
            XmlElement rxElem = (infoDoc.SelectSingleNode("status/rx_status") as XmlElement);
            // Boolean.Parse accepts only "true" or "false" text and throws FormatException on
            // anything else, so the sample must hold one of these.
            bool rxBool = Boolean.Parse(rxElem.InnerText.ToLower());
            XmlElement txElem = (infoDoc.SelectSingleNode("status/tx_status") as XmlElement);
            bool txBool = Boolean.Parse(txElem.InnerText.ToLower());

            // set up default netchange packet
            XmlDocument netChangeDoc = new XmlDocument();
            netChangeDoc.LoadXml(Properties.Resources.SampleNetChangeStatus);
            XmlElement netNameElem = (netChangeDoc.SelectSingleNode("status/net_name") as XmlElement);
            String nextNetNameValue = netNameElem.InnerText;
            XmlElement beaconElem = (netChangeDoc.SelectSingleNode("status/beacon_mode") as XmlElement);
            bool beaconBool = Boolean.Parse(beaconElem.InnerText.ToLower());

            // set default mission packet
            XmlDocument missionDoc = new XmlDocument();
            missionDoc.LoadXml(Properties.Resources.SampleMissionStatus);
            XmlElement roleElem = (missionDoc.SelectSingleNode("status/role_id") as XmlElement);
            String nextRoleValue = roleElem.InnerText;

            // internal variables to track number of status calls per element type
            int netStatusCounter = 0;
            int roleStatusCounter = 0;

            // fire status events
            while (connected)
            {
                // Handlers are invoked synchronously on this thread, so a slow handler delays the
                // next tick and also delays Disconnect's Join.
                Thread.Sleep(1000);
                iterationCount++;

                // perform battery status updates
                if (iterationCount % 30 == 0)
                {
                    // Cycles ok, low, critical, ok, one step every 30 ticks; any other starting
                    // text resets to ok. For example, a sample reading ok shows low at tick 30 and
                    // critical at tick 60.
                    if (nextBatteryStatusValue.Equals("ok")) nextBatteryStatusValue = "low";
                    else if (nextBatteryStatusValue.Equals("low")) nextBatteryStatusValue = "critical";
                    else if (nextBatteryStatusValue.Equals("critical")) nextBatteryStatusValue = "ok";
                    else nextBatteryStatusValue = "ok";

                    batteryElem.InnerText = nextBatteryStatusValue;

                    // Fire battery status
                    if (radioStatusUpdate != null) radioStatusUpdate(this, new RadioStatusEventArgs(batteryDoc, StatusRequestType.Battery));
                }
                
                // update rx_status every 6 seconds
                if (iterationCount % 6 == 0)
                {
                    rxBool = !rxBool;
                    rxElem.InnerText = rxBool.ToString().ToLower();
                    // rx toggles at ticks 6, 12, 18 and tx at ticks 3, 9, 15, so an Info event
                    // fires every 3 seconds, each time with the same document holding both flags.
                    if (radioStatusUpdate != null) radioStatusUpdate(this, new RadioStatusEventArgs(infoDoc, StatusRequestType.Info));
                }

                // update tx_status every 6 seconds
                if ((iterationCount + 3) % 6 == 0)
                {
                    txBool = !txBool;
                    txElem.InnerText = txBool.ToString().ToLower();
                    if (radioStatusUpdate != null) radioStatusUpdate(this, new RadioStatusEventArgs(infoDoc, StatusRequestType.Info));
                }

                // update net_change every 15 seconds
                if (iterationCount % 15 == 0)
                {
                    // Cycles 1 through 14. When the counter is 14, (14 % 14) + 1 gives 1, so names
                    // run SampleNetNumber1 to SampleNetNumber14 and then repeat.
                    netStatusCounter = (netStatusCounter % 14) + 1;
                    nextNetNameValue = "SampleNetNumber" + netStatusCounter;
                    netNameElem.InnerText = nextNetNameValue;

                    // Fire net change status
                    if (radioStatusUpdate != null) radioStatusUpdate(this, new RadioStatusEventArgs(netChangeDoc, StatusRequestType.NetChange));
                }

                // update bcn_mode every 10 seconds
                if (iterationCount % 10 == 0)
                {
                    // At ticks divisible by 30 both this block and the net name block run, giving
                    // two NetChange events in one tick. The first carries only the new net name;
                    // the second carries the new net name and the new beacon mode.
                    beaconBool = !beaconBool;
                    beaconElem.InnerText = beaconBool.ToString().ToLower();

                    // Fire net change status
                    if (radioStatusUpdate != null) radioStatusUpdate(this, new RadioStatusEventArgs(netChangeDoc, StatusRequestType.NetChange));
                }

                // update role status every 15 seconds
                if ((iterationCount + 5) % 15 == 0)
                {
                    // Fires at ticks 10, 25, 40 and so on, offset from the net change schedule.
                    // The counter cycles 1 through 20 the same way the net counter cycles 1
                    // through 14.
                    roleStatusCounter = (roleStatusCounter % 20) + 1;
                    nextRoleValue = "SampleRole Number " + roleStatusCounter;
                    roleElem.InnerText = nextRoleValue;
                    if (radioStatusUpdate != null) radioStatusUpdate(this, new RadioStatusEventArgs(missionDoc, StatusRequestType.Mission));
                }
            }
        }
    }
}
