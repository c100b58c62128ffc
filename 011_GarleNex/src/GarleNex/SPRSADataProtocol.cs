/*
 * Converts SA reports between the generic SAReport form and the radio's byte blocks in both
 * directions. Blocks from the radio arrive through its RadioSAUpdate event, are decoded by
 * SPRToGeneric and passed on to the Update listeners one report at a time. Outgoing reports and
 * uninitialization are queued on an AsyncCaller via the _A methods and then run by UpdateHandler
 * and Uninitialize. Initialize must be given the radio before anything is sent or received.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorteMex.SUS.Interfaces.SA;
using TorteMex.Utility.Threading;

namespace GarleNex
{
    /// <summary>
    /// Exchanges SA reports with the radio. A radio SA data block is a 27-byte header (two-byte
    /// big-endian block length, 16-character unit identifier, eight-byte UTC seconds, GPS fix byte)
    /// followed by the unit's NMEA RMC sentence. Received blocks are raised through Update; reports
    /// handed to UpdateHandler_A are encoded the same way and sent through the radio.
    /// </summary>
    internal class SPRSADataProtocol : IRawSADataConsumer, IRawSADataSource, ISAHandler
    {
        public const string PROTOCOL_IDENTIFIER = "SPR";
        /// <summary>
        /// The header has the length at bytes 0 and 1, the identifier at bytes 2 to 17, time at 18
        /// to 25 and the fix byte at 26; the sentence starts at byte 27.
        /// </summary>
        protected const int HEADER_LENGTH = 27;
        protected const int ID_OFFSET = 2;
        protected const int ID_LENGTH = 16;
        protected const int TIME_OFFSET = 18;
        protected const int FIX_OFFSET = 26;
        protected const byte FIX_3D = 3;

        protected AsyncCaller m_ASCaller;
        protected ISPRSARadio m_Radio;
        protected string m_lastError = string.Empty;

        public event UpdateDelegate Update;

        public SPRSADataProtocol()
        {
            // Queued work runs through this caller; a fatal failure in it is routed to
            // ReportFatality.
            m_ASCaller = new AsyncCaller("SPRSADataProtocol", new AsyncCaller.FatalityDel(ReportFatality));
        }

        /// <summary>
        /// objInit is the radio. Listens to its SA updates and asks it for the SA data it holds.
        /// </summary>
        public bool Initialize(object objInit)
        {
            ISPRSARadio radio = objInit as ISPRSARadio;
            if (radio == null)
            {
                m_lastError = SOLBENIAPlugIn.RM.GetString("UnableToInitSOLBENIADisplay");
                return false;
            }
            // The subscription changes only when a different radio is given, so calling Initialize
            // again with the same radio adds no second handler but still requests the SA data
            // again.
            if (m_Radio != radio)
            {
                if (m_Radio != null)
                    m_Radio.RadioSAUpdate -= RadioSAUpdate;
                m_Radio = radio;
                m_Radio.RadioSAUpdate += RadioSAUpdate;
            }
            try
            {
                // A failing request is kept in LastError and makes Initialize return false, while
                // the event subscription stays in place.
                m_Radio.RequestSAData();
            }
            catch (Exception e)
            {
                m_lastError = e.Message;
                return false;
            }
            return true;
        }

        public void Uninitialize_A()
        {
            m_ASCaller.AddInvocation(new AsyncCaller.AsyncDel(Uninitialize), new AsyncInput());
        }

        private void Uninitialize(AsyncInput ai)
        {
            Uninitialize();
        }

        public void Uninitialize()
        {
            if (m_Radio != null)
            {
                m_Radio.RadioSAUpdate -= RadioSAUpdate;
                m_Radio = null;
            }
            // Closing the caller ends the queue, so work queued through the _A methods later is
            // not expected to run.
            m_ASCaller.Close();
        }

        public void Dump_A()
        {
        }

        public void RegisterListener(UpdateDelegate callback)
        {
            Update += callback;
        }

        public void UnRegisterListener(UpdateDelegate callback)
        {
            Update -= callback;
        }

        public void UpdateHandler_A(List<SAReport> Reports)
        {
            m_ASCaller.AddInvocation(new AsyncCaller.AsyncDel(UpdateHandler), new AsyncInput(Reports));
        }

        private void UpdateHandler(AsyncInput ai)
        {
            // The radio is read once, so the whole batch uses one reference; after Uninitialize it
            // is null and nothing is sent.
            ISPRSARadio radio = m_Radio;
            foreach (SAReport report in (List<SAReport>)ai[0])
            {
                // Only reports with a set timestamp and an active RMC fix are sent.
                if (radio != null && report.NmeaRmc.Timestamp != DateTime.MinValue && report.NmeaRmc.Active)
                {
                    radio.SendSA(GenericToSPR(report));
                }
            }
        }

        private void RadioSAUpdate(object sender, RadioSAEventArgs e)
        {
            // Events that are not SADataEventArgs or carry no data are ignored.
            SADataEventArgs saData = e as SADataEventArgs;
            if (saData == null || saData.SAData == null)
                return;

            SAReport report = SPRToGeneric(saData.SAData);
            if (report != null && Update != null)
            {
                // Each received block is raised on its own as a one-element list.
                Update(new List<SAReport>(new SAReport[] { report }));
            }
        }

        /// <summary>
        /// Reads one SA data block; null when it is shorter than its header.
        /// </summary>
        public static SAReport SPRToGeneric(byte[] data)
        {
            // A block of exactly 27 bytes carries no sentence, so it is rejected like a shorter
            // one.
            if (data.Length <= HEADER_LENGTH)
            {
                SOLBENIAPlugIn.Log.AppendLineToLog("SPRSADataProtocol: SA data block too short, " + data.Length + " bytes");
                return null;
            }
            SAReport report = new SAReport();
            // The identifier is read as ASCII and its padding trimmed, and it also serves as
            // RoleID; the time and fix bytes are not read here.
            report.UnitIdentifier = Encoding.ASCII.GetString(data, ID_OFFSET, ID_LENGTH).Trim();
            report.RoleID = report.UnitIdentifier;
            report.NmeaRmcString = Encoding.ASCII.GetString(data, HEADER_LENGTH, data.Length - HEADER_LENGTH).Trim();
            SOLBENIAPlugIn.Log.AppendLineToLog("SA Report: [" + report.NmeaRmcString + "]");
            return report;
        }

        /// <summary>
        /// Builds the SA data block of a report.
        /// </summary>
        public static byte[] GenericToSPR(SAReport report)
        {
            // This sets Checksum on the caller's report object before it is formatted.
            report.NmeaRmc.Checksum = true;
            string sentence = report.NmeaRmc.ToString() + "\r\n";
            byte[] data = new byte[HEADER_LENGTH + sentence.Length];
            // The length is written high byte first: a 70-character sentence makes a 97-byte
            // block, so byte 0 is 0 and byte 1 is 97.
            data[0] = (byte)(data.Length >> 8);
            data[1] = (byte)data.Length;
            // The identifier is padded or cut to exactly 16 characters, and a null one becomes 16
            // spaces.
            string id = (report.UnitIdentifier ?? string.Empty).PadRight(ID_LENGTH).Substring(0, ID_LENGTH);
            Encoding.ASCII.GetBytes(id, 0, ID_LENGTH, data, ID_OFFSET);
            long seconds = (long)(report.NmeaRmc.Timestamp - new DateTime(1970, 1, 1)).TotalSeconds;
            // BitConverter gives the seconds since the Unix epoch in this machine's byte order.
            Buffer.BlockCopy(BitConverter.GetBytes(seconds), 0, data, TIME_OFFSET, 8);
            data[FIX_OFFSET] = report.NmeaRmc.Active ? FIX_3D : (byte)0;
            Encoding.ASCII.GetBytes(sentence, 0, sentence.Length, data, HEADER_LENGTH);
            return data;
        }

        public void ReportFatality(string msg, string stack)
        {
            SOLBENIAPlugIn.ReportFatality(msg, stack);
        }

        public string LastError
        {
            get { return m_lastError; }
        }
    }
}
