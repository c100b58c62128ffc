/*
 * Holds the fields of one situation-awareness report as get/set properties, so the whole report
 * can be serialized. Position and time live in an NmeaRmcPacket that the constructor creates.
 * NmeaRmcString swaps in a new packet built from a string. Timestamp reads and writes through to
 * whichever packet is current. Extra key/value pairs go into a dictionary that is filled by
 * AddOrSetNamedProperty and read back by GetNamedProperty.
 */
using System;
using System.Collections.Generic;

namespace GarleNex
{
    /// <summary>
    /// This class is meant only to represent the contents of a report
    /// useful for serialization of the report
    /// </summary>
    public class SAReport
    {
        private string m_UnitIdentifier;
        private DatumVals m_Datum;
        private string m_Mil2525Code;
        private string m_Flag;
        private byte m_AlertFields;
        private string m_TextMessage;
        Dictionary<string, string> m_NamedProperties;
        private NmeaRmcPacket m_NmeaRmc;
        private string m_RoleID;
        private string m_EchelonID;

        #region Accessors / Modifiers
        public string UnitIdentifier
        {
            get { return m_UnitIdentifier; }
            set { m_UnitIdentifier = value; }
        }
        public string RoleID
        {
            get { return m_RoleID; }
            set { m_RoleID = value; }
        }

        public string EchelonID
        {
            get { return m_EchelonID; }
            set { m_EchelonID = value; }
        }

        public DatumVals Datum
        {
            get { return m_Datum; }
            set { m_Datum = value; }
        }

        public string Mil2525Code
        {
            get { return m_Mil2525Code; }
            set { m_Mil2525Code = value; }
        }

        public string Flag
        {
            get { return m_Flag; }
            set { m_Flag = value; }
        }

        public byte Alerts
        {
            get { return m_AlertFields; }
            set { m_AlertFields = value; }
        }

        public string TextMessage
        {
            get { return m_TextMessage; }
            set { m_TextMessage = value; }
        }

        /// <summary>
        /// Left out of XML serialization; callers can only enumerate the pairs and change them
        /// through AddOrSetNamedProperty.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<KeyValuePair<string, string>> NamedProperties
        {
            get { return m_NamedProperties; }
        }

        public NmeaRmcPacket NmeaRmc
        {
            get { return m_NmeaRmc; }
            set { m_NmeaRmc = value; }
        }

        /// <summary>
        /// This property helps support serialization
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string NmeaRmcString
        {
            get { return m_NmeaRmc.NMEAString; }
            // The setter replaces the current packet, so an earlier change made through Timestamp
            // or NmeaRmc is dropped in favor of the new packet.
            set { m_NmeaRmc = new NmeaRmcPacket(value); }
        }

        /// <summary>
        /// This property helps support serialization
        /// </summary>
        public DateTime Timestamp
        {
            get 
            { 
                // No timestamp is stored in this class; it always follows the packet that NmeaRmc
                // or NmeaRmcString last installed.
                return m_NmeaRmc.Timestamp; 
            }
            set 
            { 
                m_NmeaRmc.Timestamp = value; 
            }
        }
        #endregion

        public enum DatumVals
        {
            WGS_84,
            Other
        }

        #region Constructors
        public SAReport()
        {
            m_NamedProperties = new Dictionary<string, string>();
            // Created here so that Timestamp and NmeaRmcString work on a new report without
            // setting NmeaRmc first.
            m_NmeaRmc = new NmeaRmcPacket();
        }
        #endregion

        public void AddOrSetNamedProperty(string name, string value)
        {
            // Adds a new name or overwrites an existing one; setting "x" to "1" and then "2"
            // leaves a single entry holding "2".
            m_NamedProperties[name] = value;
        }

        public bool GetNamedProperty(string name, out string value)
        {
            // Returns false and sets value to the empty string when the name is absent, so value
            // is always assigned.
            bool rval = m_NamedProperties.ContainsKey(name);
            if (rval)
            {
                value = m_NamedProperties[name];
            }
            else
            {
                value = string.Empty;
            }

            return rval;
        }
    }
}
