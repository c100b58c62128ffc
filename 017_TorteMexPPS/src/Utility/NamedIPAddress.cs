/*
 * Holds a gateway as either a name or an address. The string constructor tries to parse an IP
 * address, and on FormatException keeps the text as the name and leaves the address blank. The
 * copy constructors make a new IPAddress, so instances never share an address object.
 * Serialization uses the same versioned scheme as IPAddress. ToString gives the name, or the
 * address with a blank one shown as empty.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// A gateway given either by an IP address or by a name such as "PPP PEER".
    /// A string that reads as an IP address sets the address; any other text is the name.
    /// </summary>
    [Serializable]
    public class NamedIPAddress : ISerializable, ICloneable
    {
        private const string TYPE_NAME = "NamedIPAddress";
        private const string SERIALIZATION_IDENTIFIER = "NamedIPAddressSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_NAME = "m_name";
        private const string SERIALIZATION_ADDRESS = "m_ipAddress";

        private string m_name = string.Empty;
        /// <summary>
        /// Both defaults stay when the copy constructor is given null.
        /// </summary>
        private IIPAddress m_ipAddress = new IPAddress();

        public NamedIPAddress(string value)
        {
            try
            {
                // Null or empty text gives a blank address and an empty name, so IsNamed is false;
                // "1.2.3" fails to parse and becomes the name.
                m_ipAddress = new IPAddress(value);
            }
            catch (FormatException)
            {
                m_name = value;
            }
        }

        public NamedIPAddress(IIPAddress ipAddress)
        {
            // A null or blank argument gives a blank address.
            m_ipAddress = new IPAddress(ipAddress);
        }

        public NamedIPAddress(NamedIPAddress other)
        {
            if (other != null)
            {
                m_name = other.m_name;
                // A fresh copy, so changing the clone's address leaves the original untouched.
                m_ipAddress = new IPAddress(other.m_ipAddress);
            }
        }

        protected NamedIPAddress(SerializationInfo info, StreamingContext context)
        {
            int version = -1;
            try
            {
                version = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException ex)
            {
                Trace.WriteLine(ex.Message);
            }
            if (version == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_name = info.GetString(SERIALIZATION_NAME);
                // The address is read back with the declared type object, matching how
                // GetObjectData writes it.
                m_ipAddress = (IIPAddress)info.GetValue(SERIALIZATION_ADDRESS, typeof(object));
            }
            else
            {
                throw new UnsupportedObjectVersionException(GetType(), version);
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Initialize(this, info);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_NAME, m_name);
            info.AddValue(SERIALIZATION_ADDRESS, m_ipAddress, typeof(object));
        }

        /// <summary>
        /// True when the gateway is given by name.
        /// </summary>
        public bool IsNamed
        {
            // Only the name decides: an instance built from an address has an empty name.
            get { return !string.IsNullOrEmpty(m_name); }
        }

        public string NameValue
        {
            get { return m_name; }
        }

        public IIPAddress IPAddress
        {
            get { return m_ipAddress; }
        }

        public object Clone()
        {
            return new NamedIPAddress(this);
        }

        public override string ToString()
        {
            return IsNamed ? m_name : m_ipAddress.ToString(true);
        }
    }
}
