/*
 * Converts situational-awareness reports to and from a binary packet of type-length-value fields
 * and carries them over UDP. On the outgoing side, UpdateHandler_A queues reports on an
 * AsyncCaller, and UpdateHandler encodes each active report into m_FalconIISAPacket with
 * GenericToFalconII before SendUpdateToC2CE sends it to the endpoint chosen by Initialize. On the
 * incoming side, a nonzero receive port makes Initialize open a UdpClient and start a background
 * thread that hands each datagram to FalconIIToGeneric. That method checks the lengths, decodes
 * the fields into a new SAReport and raises Update for the listeners registered here. Encoding and
 * sending share m_FalconIISAPacket, so a report must be encoded before it is sent, and
 * Uninitialize aborts the thread and closes both sockets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using TorteMex.Utility.Threading;
using System.Net.Sockets;
using Tools;
using System.Net;

namespace GarleNex
{
    public class FalconIISADataProtocol : IRawSADataConsumer, IRawSADataSource, ISAHandler
    {
        #region constants
        protected const string C2CE_TYPE = "$GPRMC";
        protected const string DATE_FORMAT = "ddMMyyyy";

        /// <summary>
        /// Outgoing role IDs are cut to ROLE_ID_LENGTH characters, and short names to
        /// SHORT_NAME_LENGTH.
        /// </summary>
        protected const int SHORT_NAME_LENGTH = 10;
        protected const int ROLE_ID_LENGTH = 16;
        /// <summary>
        /// Every field on the wire starts with a one-byte type and a one-byte length, and the
        /// packet starts with a two-byte total length.
        /// </summary>
        protected const int LENGTH_BYTE_LENGTH = 1;
        protected const int TYPE_BYTE_LENGTH = 1;
        protected const int TOTAL_LENGTH_BYTE_LENGTH = 2;
        #endregion

        public const string PROTOCOL_IDENTIFIER = "FII";

        #region constants
        /// <summary>
        /// The numeric value of each member, 0 through 18 in declaration order, is the type byte on
        /// the wire, so inserting or reordering members changes the protocol.
        /// </summary>
        protected enum FalconIIDataTypes
        {
            Station_Name,
            NMEA_RMC_String,
            Alert_Byte,
            Short_Name,
            Mil2525_Code,
            Flag,
            Comments,
            Higher_Formation,
            C2_HQ,
            Eval_Rating,
            IF_SIF,
            Combat_Effectiveness,
            Equipment_Type,
            Reinforced_Detached,
            Quantity,
            Signature,
            SMS,
            MGRS_String,
            GUID
        };

        /// <summary>
        /// These are the largest payload sizes accepted for each field on receive, excluding the
        /// two header bytes. SMS works out to 255 - 1 - 1 = 253, so that field plus its header
        /// still fits a one-byte length.
        /// </summary>
        protected enum FalconIIMaxFieldLens
        {
            Station_Name = 30,
            NMEA_RMC_String = 61,
            Alert_Byte = 1,
            Short_Name = SHORT_NAME_LENGTH,
            Mil2525_Code = 15,
            Flag = 2,
            Comments = 20,
            Higher_Formation = 20,
            C2_HQ = 9,
            Eval_Rating = 2,
            IF_SIF = 5,
            Combat_Effectiveness = 5,
            Equipment_Type = 24,
            Reinforced_Detached = 1,
            Quantity = 7,
            Signature = 1,
            SMS = MAX_BYTE_LENGTH - TYPE_BYTE_LENGTH - LENGTH_BYTE_LENGTH,
            MGRS_String = 14,
            GUID = 38
        };

        protected const string COMMENTS_NAMED_PROPERTY = "Comments";
        protected const string HIGH_FORMATION_NAMED_PROPERTY = "HigherFormation";
        protected const string C2HQ_NAMED_PROPERTY = "C2HQ";
        protected const string EVAL_RATING_NAMED_PROPERTY = "EvalRating";
        protected const string IFSIF_NAMED_PROPERTY = "IFSIF";
        protected const string COMBAT_EFFECTIVENESS_NAMED_PROPERTY = "CombatEffectiveness";
        protected const string EQUIPMENT_TYPE_NAMED_PROPERTY = "EquipmentType";
        protected const string REINFORCED_DETACHED_NAMED_PROPERTY = "ReinforcedDetached";
        protected const string QUANTITY_NAMED_PROPERTY = "Quantity";
        protected const string SIGNATURE_NAMED_PROPERTY = "Signature";
        protected const string SMS_NAMED_PROPERTY = "SMS";
        protected const string MGRS_NAMED_PROPERTY = "MGRS";
        protected const string GUID_NAMED_PROPERTY = "GUID";

        protected const int MAX_BYTE_LENGTH = 255;

        protected const string SPACE_STRING = " ";

        protected const string DUMMY_MIL25_CODE = "SFXP----------*";
        /// <summary>
        /// Matches every character outside ASCII letters and digits; outgoing role IDs have all
        /// such characters removed.
        /// </summary>
        protected const string NON_ALPHA_NUMERIC_REGEX = @"[^a-zA-Z0-9]";

        #endregion

        #region Data Members

        public event UpdateDelegate Update;

        /// <summary>
        /// Runs the queued UpdateHandler and Uninitialize calls made through the _A methods; its
        /// failures go to ReportFatality.
        /// </summary>
        protected TorteMex.Utility.Threading.AsyncCaller m_ASCaller;
        private string m_SourceRoleID;

        private string m_NMEAString;
        private string m_Mil2525Code;
        private string m_Flag;
        private Byte m_AlertFields;
        /// <summary>
        /// Holds the most recent packet built by GenericToFalconII, or null after an encoding
        /// failure; SendUpdateToC2CE sends exactly this array.
        /// </summary>
        private byte[] m_FalconIISAPacket;
        private Thread m_tReceiveThread;
        private UdpClient m_ucReceiveClient;

        private string m_sDestinationIP;
        private int m_iTransmitPort;
        private int m_iReceivePort;

        private IPEndPoint m_IPEndPoint;
        private UdpClient m_ucSendClient;

        protected string m_lastError = string.Empty;

        /// <summary>
        /// Read from configuration once, in the constructor, with true as the default.
        /// </summary>
        bool m_UseFourDigitYear = true;
        #endregion

        //string values with log lines that should be formatted
        protected string GENERIC_TO_FII_LOG_STRING = "Unable to add FIIDataType {0:d} with payload {1:s}";

        public FalconIISADataProtocol()
        {
            m_ASCaller = new AsyncCaller("FalconIISADataProtocol", new AsyncCaller.FatalityDel(ReportFatality));
            // When the configuration key is missing, the four-digit year format is used.
            m_UseFourDigitYear = Jalvelin.Utility.Config.AppConfig.GetBoolVal("C2CE_UseFourDigitYear", true);

            // The thread is created here; Initialize creates a fresh one whenever it starts
            // reception, since a Thread cannot be started twice.
            m_tReceiveThread = new Thread(new ThreadStart(ReceiveThreadProcessor));
            m_tReceiveThread.IsBackground = true;
        }

        /// <summary>
        /// The loop has no exit condition. Abort from Uninitialize raises ThreadAbortException,
        /// which is caught here so the thread ends quietly. Each datagram is decoded on this
        /// thread, so Update listeners run here too, and FalconIIToGeneric logs its own errors, so
        /// a malformed datagram does not end the loop.
        /// </summary>
        private void ReceiveThreadProcessor()
        {
            try
            {
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
                while (true)
                {
                    // Blocks until a datagram arrives; endPoint is overwritten with the sender's
                    // address, which is not used.
                    Byte[] recvBytes = m_ucReceiveClient.Receive(ref endPoint);
                    FalconIIToGeneric(recvBytes, recvBytes.Length);

                }

            }
            catch (System.Threading.ThreadAbortException)
            {
            }
        }

        /// <summary>
        /// Builds the wire packet for one report and stores it in m_FalconIISAPacket. The field
        /// order is station name, RMC sentence, alert byte, short name, Mil2525 code and flag, and
        /// the packet is preceded by a big-endian total length.
        /// </summary>
        public void GenericToFalconII(SAReport saReport)
        {
            try
            {
                // Extract the data from the C2CE
                m_SourceRoleID = saReport.RoleID;
                // Stripping runs before truncation and upper-casing. Example: "alpha-1 bravo/2
                // charlie" becomes "alpha1bravo2charlie" (19 characters), then "alpha1bravo2char"
                // (16), then "ALPHA1BRAVO2CHAR", and its short name is "ALPHA1BRAV".
                m_SourceRoleID = System.Text.RegularExpressions.Regex.Replace(m_SourceRoleID, NON_ALPHA_NUMERIC_REGEX, string.Empty);
                NmeaRmcPacket rmcPacket = saReport.NmeaRmc;
                // These settings shape the text ToString produces for the RMC field: the sentence
                // identifier, a checksum, and no mode field.
                rmcPacket.Type = C2CE_TYPE;
                // When the flag is false, the packet's own default date format is left in place.
                if (m_UseFourDigitYear)
                {
                    rmcPacket.DateFormat = DATE_FORMAT;
                }
                rmcPacket.Checksum = true;
                rmcPacket.ModeAvailable = false;
                m_NMEAString = rmcPacket.ToString();
                // Null codes and flags become empty strings, so the length arithmetic and UTF-8
                // encoding below still work; an empty field still writes its two header bytes.
                if (saReport.Mil2525Code != null)
                {
                    m_Mil2525Code = saReport.Mil2525Code;
                }
                else
                {
                    m_Mil2525Code = string.Empty;
                }
                if (saReport.Flag != null)
                {
                    m_Flag = saReport.Flag;
                }
                else
                {
                    m_Flag = string.Empty;
                }
                m_AlertFields = saReport.Alerts;

                if (m_SourceRoleID.Length > FalconIISADataProtocol.ROLE_ID_LENGTH)
                {
                    m_SourceRoleID = m_SourceRoleID.Remove(FalconIISADataProtocol.ROLE_ID_LENGTH, m_SourceRoleID.Length - FalconIISADataProtocol.ROLE_ID_LENGTH);
                }
                m_SourceRoleID = m_SourceRoleID.ToUpper();
                string shortName = m_SourceRoleID;
                if (m_SourceRoleID.Length > FalconIISADataProtocol.SHORT_NAME_LENGTH)
                {
                    shortName = m_SourceRoleID.Remove(FalconIISADataProtocol.SHORT_NAME_LENGTH, m_SourceRoleID.Length - FalconIISADataProtocol.SHORT_NAME_LENGTH);
                }

                // Each field length counts the type byte, the length byte and the payload's
                // character count. It matches the bytes actually written only when every character
                // encodes as one UTF-8 byte, which the regex ensures for the role ID.
                int stationNameLength = TYPE_BYTE_LENGTH + LENGTH_BYTE_LENGTH + m_SourceRoleID.Length;
                int nmeaRmcStringLength = TYPE_BYTE_LENGTH + LENGTH_BYTE_LENGTH + m_NMEAString.Length;
                int shortNameLength = TYPE_BYTE_LENGTH + LENGTH_BYTE_LENGTH + shortName.Length;
                // Always 3, which is the only length the byte overload of AddPieceToPacket
                // accepts.
                int alertByteLength = TYPE_BYTE_LENGTH + LENGTH_BYTE_LENGTH + sizeof(byte);
                int mil2525CodeLength = TYPE_BYTE_LENGTH + LENGTH_BYTE_LENGTH + m_Mil2525Code.Length;
                int flagLength = TYPE_BYTE_LENGTH + LENGTH_BYTE_LENGTH + m_Flag.Length;

                // The total counts its own two bytes. Example: a 6-character role, a 60-character
                // RMC sentence and an empty code and flag give 2 + 8 + 62 + 8 + 3 + 2 + 2 = 87.
                int totalLength = TOTAL_LENGTH_BYTE_LENGTH + stationNameLength + nmeaRmcStringLength + shortNameLength + alertByteLength + flagLength + mil2525CodeLength;

                System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>(totalLength);

                // On a little-endian machine BitConverter puts the low byte first, so walking
                // indices 1 down to 0 writes the high byte and then the low one; 87 goes out as
                // 0x00 0x57. Bytes above the lowest two are dropped, so totals over 65535 wrap.
                byte[] totalLengthBytes = BitConverter.GetBytes(totalLength);
                for (int i = TOTAL_LENGTH_BYTE_LENGTH - 1; i >= 0; i--)
                {
                    bytes.Add(totalLengthBytes[i]);
                }

                // A failed piece is logged and encoding moves on to the next field; the numbers in
                // the log messages are the enum values of the fields.
                bool ok = true;
                ok = AddPieceToPacket(bytes, FalconIIDataTypes.Station_Name, stationNameLength, m_SourceRoleID);
                if (!ok)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog(string.Format(GENERIC_TO_FII_LOG_STRING, 0, m_SourceRoleID));
                }

                ok = AddPieceToPacket(bytes, FalconIIDataTypes.NMEA_RMC_String, nmeaRmcStringLength, m_NMEAString);
                if (!ok)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog(string.Format(GENERIC_TO_FII_LOG_STRING, 1, m_NMEAString));
                }

                ok = AddPieceToPacket(bytes, FalconIIDataTypes.Alert_Byte, alertByteLength, m_AlertFields);
                if (!ok)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog(string.Format(GENERIC_TO_FII_LOG_STRING, 2, m_AlertFields));
                }

                ok = AddPieceToPacket(bytes, FalconIIDataTypes.Short_Name, shortNameLength, shortName);
                if (!ok)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog(string.Format(GENERIC_TO_FII_LOG_STRING, 3, shortName));
                }

                ok = AddPieceToPacket(bytes, FalconIIDataTypes.Mil2525_Code, mil2525CodeLength, m_Mil2525Code);
                if (!ok)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog(string.Format(GENERIC_TO_FII_LOG_STRING, 4, m_Mil2525Code));
                }

                ok = AddPieceToPacket(bytes, FalconIIDataTypes.Flag, flagLength, m_Flag);
                if (!ok)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog(string.Format(GENERIC_TO_FII_LOG_STRING, 5, m_Flag));
                }

                bytes.TrimExcess();
                m_FalconIISAPacket = bytes.ToArray();

            }
            catch (Exception e)
            {
                SOLBENIAPlugIn.Log.AppendLineToLog(string.Format("Exception in GenericToFalconII: {0}", e.Message));
                m_FalconIISAPacket = null;
            }
        }

        /// <summary>
        /// Appends the low byte of the field's enum value, the low byte of the length, and the
        /// payload's UTF-8 bytes. A length over 255 wraps, so 300 would be written as 44. A null
        /// payload makes GetBytes throw ArgumentNullException, which is an ArgumentException, so
        /// the method returns false after the type and length bytes have already been appended.
        /// </summary>
        protected bool AddPieceToPacket(System.Collections.Generic.List<byte> byteList, FalconIIDataTypes field, int length, string payload)
        {
            bool ok = true;
            try
            {
                byte[] typeArray = BitConverter.GetBytes((int)field);
                if (typeArray.Length > 0)
                {
                    byteList.Add(typeArray[0]);
                    byte[] lengthArray = BitConverter.GetBytes(length);
                    if (lengthArray.Length > 0)
                    {
                        byteList.Add(lengthArray[0]);
                        byteList.AddRange(System.Text.Encoding.UTF8.GetBytes(payload));
                    }
                    else
                    {
                        ok = false;
                    }
                }
                else
                {
                    ok = false;
                }
            }
            catch (System.ArgumentException)
            {
                ok = false;
            }
            return ok;
        }
        /// <summary>
        /// Writes a single-byte field. Any length other than exactly 3 (type, length, one payload
        /// byte) appends nothing and returns false.
        /// </summary>
        protected bool AddPieceToPacket(System.Collections.Generic.List<byte> byteList,
                                        FalconIIDataTypes field,
                                        int length,
                                        byte payload)
        {
            bool ok = true;
            if (length == 3)
            {
                try
                {
                    byte[] typeArray = BitConverter.GetBytes((int)field);
                    if (typeArray.Length > 0)
                    {
                        byteList.Add(typeArray[0]);
                        byte[] lengthArray = BitConverter.GetBytes(length);
                        if (lengthArray.Length > 0)
                        {
                            byteList.Add(lengthArray[0]);
                            byteList.Add(payload);
                        }
                        else
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        ok = false;
                    }
                }
                catch (System.ArgumentException)
                {
                    ok = false;
                }
            }
            else
            {
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Requires a successful Initialize, which creates the client and endpoint, and a prior
        /// GenericToFalconII for the packet.
        /// </summary>
        public void SendUpdateToC2CE()
        {
            m_ucSendClient.Send(m_FalconIISAPacket, m_FalconIISAPacket.Length, m_IPEndPoint);
        }
        /// <summary>
        /// Decodes one datagram into a new SAReport and passes it to the Update listeners. Any
        /// length violation throws ArgumentException, which the catch below logs, so the whole
        /// datagram is dropped without raising Update.
        /// </summary>
        public void FalconIIToGeneric(byte[] data, int dataLength)
        {
            try
            {
                SAReport saReport = new SAReport();
                int i = 0;

                // The first two bytes must exist, and dataLength may not run past the array.
                if (data == null || dataLength < TOTAL_LENGTH_BYTE_LENGTH || dataLength > data.Length)
                {
                    throw new System.ArgumentException("data length not valid");
                }

                // the first byte is for the length of total data(excluding these 2 length bytes) that follows
                if (data[0] == 0)
                {
                    i++;
                    if (data[i] != dataLength)
                    {
                        throw new System.ArgumentException("data length not valid");
                    }
                    i++;
                }
                else
                {
                    // The high byte is weighted by 256, matching the sender's big-endian length;
                    // e.g. 0x01 0x05 gives 261.
                    int tmpLength = data[i] * 256;
                    i++;
                    tmpLength = tmpLength + data[i];
                    i++;

                    if (tmpLength != dataLength) throw new System.ArgumentException("data length not valid");
                }

                // loop over all format specifier blocks and fill in the SA report
                while (i + 2 < dataLength)
                {
                    // the next byte is the type of the incoming data
                    byte type = data[i];
                    i++;

                    // The length byte includes the two header bytes, so 0x08 means a 6-byte
                    // payload; a length byte of 0 or 1 gives a negative size and is rejected
                    // below.
                    int dataElemLength = data[i] - 2;
                    i++;

                    if (dataElemLength < 0 || dataElemLength > dataLength - i)
                    {
                        throw new System.ArgumentException("data element length not valid");
                    }

                    // The station name goes into EchelonID and the short name into RoleID. Types 6
                    // and up become named properties, and an unknown type byte is stored under its
                    // decimal text, so type 25 becomes property "25".
                    switch ((FalconIIDataTypes)type)
                    {
                        case FalconIIDataTypes.Station_Name:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Station_Name)
                            {
                                throw new System.ArgumentException("Station Name Length is larger than maximum allowed");
                            }
                            saReport.EchelonID = ByteArrayToString(data, i, dataElemLength);
                            break;
                        case FalconIIDataTypes.NMEA_RMC_String:
                            saReport.NmeaRmcString = ByteArrayToString(data, i, dataElemLength);
                            break;
                        case FalconIIDataTypes.Alert_Byte:
                            // The alert field must carry exactly one payload byte.
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Alert_Byte || dataElemLength < 1)
                            {
                                throw new System.ArgumentException("Alert Byte Length is larger than maximum allowed");
                            }
                            saReport.Alerts = data[i];
                            break;
                        case FalconIIDataTypes.Short_Name:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Short_Name)
                            {
                                throw new System.ArgumentException("Short Name Length is larger than maximum allowed");
                            }
                            saReport.RoleID = ByteArrayToString(data, i, dataElemLength);
                            break;
                        case FalconIIDataTypes.Mil2525_Code:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Mil2525_Code)
                            {
                                throw new System.ArgumentException("Mil2525 Code Length is larger than maximum allowed");
                            }
                            saReport.Mil2525Code = ByteArrayToString(data, i, dataElemLength);
                            break;
                        case FalconIIDataTypes.Flag:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Flag)
                            {
                                throw new System.ArgumentException("Flag Length is larger than maximum allowed");
                            }
                            saReport.Flag = ByteArrayToString(data, i, dataElemLength);
                            break;
                        case FalconIIDataTypes.Comments:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Comments)
                            {
                                throw new System.ArgumentException("Comments Length is larger than maximum allowed");
                            }
                            string comments = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(COMMENTS_NAMED_PROPERTY, comments);
                            break;
                        case FalconIIDataTypes.Higher_Formation:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Higher_Formation)
                            {
                                throw new System.ArgumentException("Higher Formation Length is larger than maximum allowed");
                            }
                            string higherFormation = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(HIGH_FORMATION_NAMED_PROPERTY, higherFormation);
                            break;
                        case FalconIIDataTypes.C2_HQ:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.C2_HQ)
                            {
                                throw new System.ArgumentException("C2 HQ Length is larger than maximum allowed");
                            }
                            string c2Hq = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(C2HQ_NAMED_PROPERTY, c2Hq);
                            break;
                        case FalconIIDataTypes.Eval_Rating:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Eval_Rating)
                            {
                                throw new System.ArgumentException("Eval Rating Length is larger than maximum allowed");
                            }
                            string evalRating = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(EVAL_RATING_NAMED_PROPERTY, evalRating);
                            break;
                        case FalconIIDataTypes.IF_SIF:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.IF_SIF)
                            {
                                throw new System.ArgumentException("IF SIF Length is larger than maximum allowed");
                            }
                            string ifSif = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(IFSIF_NAMED_PROPERTY, ifSif);
                            break;
                        case FalconIIDataTypes.Combat_Effectiveness:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Combat_Effectiveness)
                            {
                                throw new System.ArgumentException("Combat Effectiveness Length is larger than maximum allowed");
                            }
                            string combatEffectiveness = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(COMBAT_EFFECTIVENESS_NAMED_PROPERTY, combatEffectiveness);
                            break;
                        case FalconIIDataTypes.Equipment_Type:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Equipment_Type)
                            {
                                throw new System.ArgumentException("Equipment Type Length is larger than maximum allowed");
                            }
                            string equipType = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(EQUIPMENT_TYPE_NAMED_PROPERTY, equipType);
                            break;
                        case FalconIIDataTypes.Reinforced_Detached:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Reinforced_Detached)
                            {
                                throw new System.ArgumentException("Reinforced/Detached Length is larger than maximum allowed");
                            }
                            string reinfDetached = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(REINFORCED_DETACHED_NAMED_PROPERTY, reinfDetached);
                            break;
                        case FalconIIDataTypes.Quantity:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Quantity)
                            {
                                throw new System.ArgumentException("Quantity Length is larger than maximum allowed");
                            }
                            string quantity = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(QUANTITY_NAMED_PROPERTY, quantity);
                            break;
                        case FalconIIDataTypes.Signature:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.Signature)
                            {
                                throw new System.ArgumentException("Signature Length is larger than maximum allowed");
                            }
                            string signature = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(SIGNATURE_NAMED_PROPERTY, signature);
                            break;
                        case FalconIIDataTypes.SMS:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.SMS)
                            {
                                throw new System.ArgumentException("SMS Length is larger than maximum allowed");
                            }
                            string sms = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(SMS_NAMED_PROPERTY, sms);
                            break;
                        case FalconIIDataTypes.MGRS_String:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.MGRS_String)
                            {
                                throw new System.ArgumentException("MGRS Length is larger than maximum allowed");
                            }
                            string mgrs = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(MGRS_NAMED_PROPERTY, mgrs);
                            break;
                        case FalconIIDataTypes.GUID:
                            if (dataElemLength > (int)FalconIIMaxFieldLens.GUID)
                            {
                                throw new System.ArgumentException("GUID Length is larger than maximum allowed");
                            }
                            string guid = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(GUID_NAMED_PROPERTY, guid);
                            break;
                        default:
                            if (dataElemLength > dataLength)
                            {
                                String err = type.ToString() + " Length is larger than maximum allowed";
                                throw new System.ArgumentException(err);
                            }
                            string str = ByteArrayToString(data, i, dataElemLength);
                            saReport.AddOrSetNamedProperty(type.ToString(), str);
                            break;
                    }
                    // Skips past the payload so the next loop pass reads the next field's type
                    // byte.
                    i = i + dataElemLength;

                }
                // The echelon and role are concatenated with no separator; "ALPHA1BRAVO2CHAR" and
                // "ALPHA1BRAV" give "ALPHA1BRAVO2CHARALPHA1BRAV". If neither field arrived,
                // UnitIdentifier keeps the SAReport's default.
                if (saReport.RoleID != null && saReport.EchelonID != null)
                {
                    saReport.UnitIdentifier = saReport.EchelonID + saReport.RoleID;
                }
                else if (saReport.RoleID != null)
                {
                    saReport.UnitIdentifier = saReport.RoleID;
                }
                else if (saReport.EchelonID != null)
                {
                    saReport.UnitIdentifier = saReport.EchelonID;
                }

                // Listeners always receive a one-element list for each datagram.
                List<SAReport> reports = new List<SAReport>();
                reports.Add(saReport);
                SOLBENIAPlugIn.Log.AppendLineToLog("SA Report: [" + saReport.NmeaRmcString + "]");
                // Exceptions thrown by a listener are logged by the general handler below.
                UpdateDelegate handler = Update;
                if (handler != null)
                {
                    handler(reports);
                }
            }
            catch (System.ArgumentException e)
            {
                SOLBENIAPlugIn.Log.AppendLineToLog("C2CEToGeneric exception " + e.Message);
                SOLBENIAPlugIn.Log.AppendLineToLog(e.StackTrace);
            }
            catch (Exception e)
            {
                SOLBENIAPlugIn.Log.AppendLineToLog("C2CEToGeneric exception " + e.Message);
                SOLBENIAPlugIn.Log.AppendLineToLog(e.StackTrace);
            }
        }
        /// <summary>
        /// Queues the list on the AsyncCaller instead of encoding and sending on the caller's
        /// thread; the same list object is queued, not a copy.
        /// </summary>
        public void UpdateHandler_A(List<SAReport> Reports)
        {
            AsyncCaller.AsyncDel del = new AsyncCaller.AsyncDel(UpdateHandler);
            m_ASCaller.AddInvocation(del, new AsyncInput(new object[] { Reports }));
        }
        public void Uninitialize_A()
        {
            AsyncCaller.AsyncDel del = new AsyncCaller.AsyncDel(Uninitialize);
            m_ASCaller.AddInvocation(del, new AsyncInput());
        }

        private void Uninitialize(AsyncInput ai)
        {
            Uninitialize();
        }

        /// <summary>
        /// Clearing m_ucReceiveClient is what lets a later Initialize pass its already-initialized
        /// check and open a new receiver.
        /// </summary>
        public void Uninitialize()
        {
            m_tReceiveThread.Abort();
            if (m_ucReceiveClient != null)
            {
                m_ucReceiveClient.Close();
                m_ucReceiveClient = null;
            }

            if (m_ucSendClient != null)
            {
                m_ucSendClient.Close();
                m_ucSendClient = null;
            }
        }
        public void Dump_A()
        {
        }
        /// <summary>
        /// With a RouterConfigItem, the destination address and both ports come from it. Without
        /// one, output goes to the loopback address on the configured UDPTransmitPort (default
        /// 10011) and nothing is received. The method returns false and sets LastError when a
        /// receive client already exists or a socket cannot be opened.
        /// </summary>
        public bool Initialize(object objInit)
        {
            bool bInitialized = false;
            RouterConfigItem rcItem = objInit as RouterConfigItem;
            if (m_ucReceiveClient != null)
            {
                if (rcItem != null)
                {
                    m_lastError = string.Format(SOLBENIAPlugIn.RM.GetString("ProtocolAlreadyInitializedWithName"), rcItem.Name, m_iReceivePort);
                }
                else
                {
                    m_lastError = string.Format(SOLBENIAPlugIn.RM.GetString("ProtocolAlreadyInitialized"), m_iReceivePort);
                }
            }
            else
            {
                try
                {
                    if (rcItem != null)
                    {
                        m_sDestinationIP = rcItem.IpAddress;
                        m_iTransmitPort = rcItem.TransmitPort;
                        m_iReceivePort = rcItem.ReceivePort;
                    }
                    else
                    {
                        m_sDestinationIP = RouterManager.LOOP_BACK_IP_ADDRESS_STRING;
                        m_iTransmitPort = Jalvelin.Utility.Config.AppConfig.GetIntegerVal("UDPTransmitPort", 10011);
                        m_iReceivePort = 0;
                    }

                    IPAddress destinationIPAddress = IPAddress.Parse(m_sDestinationIP);
                    m_IPEndPoint = new IPEndPoint(destinationIPAddress, m_iTransmitPort);

                    m_ucSendClient = new UdpClient();

                    // A receive port of 0 makes this protocol send-only: no receive client and no
                    // thread.
                    if (m_iReceivePort != 0)
                    {
                        m_ucReceiveClient = new UdpClient(m_iReceivePort);
                        m_tReceiveThread = new Thread(new ThreadStart(ReceiveThreadProcessor));
                        m_tReceiveThread.IsBackground = true;
                        m_tReceiveThread.Start();
                    }

                    bInitialized = true;
                }
                catch (SocketException)
                {
                    m_lastError = string.Format(SOLBENIAPlugIn.RM.GetString("SocketExceptionOnInit"), m_iReceivePort, SOLBENIAPlugIn.RM.GetString("FalconIISAFriendlyName"));
                }
            }
            return bInitialized;
        }
        /// <summary>
        /// Uses ordinary event subscription, so registering the same callback twice makes it run
        /// twice per report.
        /// </summary>
        public void RegisterListener(UpdateDelegate callback)
        {
            Update += callback;
        }
        public void UnRegisterListener(UpdateDelegate callback)
        {
            Update -= callback;
        }
        #region helper functions
        /// <summary>
        /// Decodes with Encoding.UTF8, which replaces invalid byte sequences with the replacement
        /// character rather than throwing.
        /// </summary>
        private string ByteArrayToString(byte[] data, int offset, int length)
        {
            return System.Text.Encoding.UTF8.GetString(data, offset, length);
        }
        public void ReportFatality(string msg, string stack)
        {
            SOLBENIAPlugIn.ReportFatality(msg, stack);
        }
        /// <summary>
        /// Encodes and sends only reports with a set RMC timestamp and the active flag, the same
        /// test Dot.Active uses. A failure on one report is logged and the remaining reports are
        /// still processed.
        /// </summary>
        private void UpdateHandler(List<SAReport> Reports)
        {
            foreach (SAReport report in Reports)
            {
                try
                {
                    if (report.NmeaRmc.Timestamp != DateTime.MinValue && report.NmeaRmc.Active)
                    {
                        GenericToFalconII(report);
                        SendUpdateToC2CE();
                    }
                }
                catch (Exception e)
                {
                    SOLBENIAPlugIn.Log.AppendLineToLog(string.Format("Exception in FalconIISADataProtocol.UpdateHandler: {0}", e.Message));
                }
            }
        }
        private void UpdateHandler(AsyncInput ai)
        {
            // Expects the first AsyncInput item to be the list queued by UpdateHandler_A; any
            // other type makes the cast throw.
            UpdateHandler((System.Collections.Generic.List<SAReport>)ai[0]);
        }
        /// <summary>
        /// Empty until an Initialize call fails; a later successful Initialize does not clear it.
        /// </summary>
        public string LastError
        {
            get
            {
                return m_lastError;
            }
        }
        #endregion
    }
}
