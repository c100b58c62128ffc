/*
 * Holds an IPv4 address as one uint, with the first octet in the top byte, plus a blank flag.
 * Every setter, including the octet properties, ends in Set(uint) or Blank, and these raise
 * ValueChanged only when the value or the blank state really changes. The validity checkers
 * classify by the first octet in classful terms and treat a blank address as invalid.
 * Serialization writes a version number and a supported-version entry, and the serialization
 * constructor accepts either or throws. Equality compares the blank flag and the value; ordering
 * and the bitwise helpers use the raw value only.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// An IPv4 address held as four octets. A new address is blank until a value is set.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(IPAddressTypeConverter))]
    public class IPAddress : IIPAddress, ICloneable
    {
        private const string TYPE_NAME = "IPAddress";
        private const string SERIALIZATION_IDENTIFIER = "IPAddressSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_ADDRESS = "m_address";
        private const string SERIALIZATION_BLANK = "m_isBlank";

        private uint m_address;
        private bool m_isBlank = true;

        public event ValueChangedHandler ValueChanged;

        public IPAddress()
        {
        }

        /// <summary>
        /// Throws FormatException for text that is not a dotted quad; null or empty text gives a
        /// blank address.
        /// </summary>
        public IPAddress(string strAddress)
        {
            Set(strAddress);
        }

        public IPAddress(uint dwAddress)
        {
            Set(dwAddress);
        }

        public IPAddress(byte byteFirst, byte byteSecond, byte byteThird, byte byteFourth)
        {
            Set(byteFirst, byteSecond, byteThird, byteFourth);
        }

        /// <summary>
        /// A null or blank source gives a blank address.
        /// </summary>
        public IPAddress(IIPAddress ipAddress)
        {
            Set(ipAddress);
        }

        protected IPAddress(SerializationInfo info, StreamingContext context)
        {
            // The version stays -1 when the entry is missing, and then only the helper's
            // supported-version entry can let the object load.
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
                m_address = info.GetUInt32(SERIALIZATION_ADDRESS);
                m_isBlank = info.GetBoolean(SERIALIZATION_BLANK);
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
            info.AddValue(SERIALIZATION_ADDRESS, m_address);
            info.AddValue(SERIALIZATION_BLANK, m_isBlank);
        }

        #region Setters

        public void Set(IIPAddress ipAddress)
        {
            if (ipAddress == null || ipAddress.IsBlank)
            {
                Blank();
            }
            else
            {
                Set(ipAddress.ToUInt32());
            }
        }

        /// <summary>
        /// Parses a dotted-quad string; an empty or null string makes the address blank.
        /// </summary>
        public void Set(string strAddress)
        {
            if (string.IsNullOrEmpty(strAddress))
            {
                Blank();
                return;
            }
            string[] octets = strAddress.Trim().Split('.');
            if (octets.Length != 4)
            {
                throw new FormatException(string.Format("'{0}' is not an IP address.", strAddress));
            }
            byte[] bytes = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                if (!byte.TryParse(octets[i], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out bytes[i]))
                {
                    throw new FormatException(string.Format("'{0}' is not an IP address.", strAddress));
                }
            }
            Set(bytes[0], bytes[1], bytes[2], bytes[3]);
        }

        public void Set(byte byteFirst, byte byteSecond, byte byteThird, byte byteFourth)
        {
            // 192, 168, 1, 10 gives 0xC0000000 | 0xA80000 | 0x100 | 0x0A = 0xC0A8010A.
            Set(((uint)byteFirst << 24) | ((uint)byteSecond << 16) | ((uint)byteThird << 8) | byteFourth);
        }

        public void Set(uint dwAddress)
        {
            bool changed = m_isBlank || m_address != dwAddress;
            m_address = dwAddress;
            m_isBlank = false;
            if (changed)
            {
                OnValueChanged();
            }
        }

        public void Blank()
        {
            bool changed = !m_isBlank;
            m_address = 0;
            m_isBlank = true;
            if (changed)
            {
                OnValueChanged();
            }
        }

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }

        #endregion

        public object Clone()
        {
            // The copy gets no ValueChanged handlers.
            return new IPAddress(this);
        }

        #region Validity checkers

        /// <summary>
        /// A unicast address of class A, B or C that is not a loopback address.
        /// </summary>
        public bool IsValidDestination()
        {
            return !m_isBlank && IsValidUnitCastIPAddr();
        }

        /// <summary>
        /// A valid destination inside the given subnet, using the subnet's classful mask.
        /// </summary>
        public bool IsValidDestination(IIPAddress SubnetAddress)
        {
            return IsValidDestination(SubnetAddress, new IPAddress(ClassfulMask(SubnetAddress.ToUInt32())));
        }

        /// <summary>
        /// A valid destination whose network part equals the subnet's and whose host part is
        /// neither all zeros nor all ones.
        /// </summary>
        public bool IsValidDestination(IIPAddress SubnetAddress, IIPAddress SubnetMask)
        {
            uint mask = SubnetMask.ToUInt32();
            return IsValidDestination()
                && (m_address & mask) == (SubnetAddress.ToUInt32() & mask)
                && IsValidUnitCastIPAddr(SubnetMask);
        }

        /// <summary>
        /// The ones of a subnet mask are contiguous from the left (0.0.0.0 and 255.255.255.255 too).
        /// </summary>
        public bool IsValidSubnetMask()
        {
            uint inverted = ~m_address;
            return !m_isBlank && (inverted & (inverted + 1)) == 0;
        }

        /// <summary>
        /// A network address of class A, B or C whose host part, by its classful mask, is zero.
        /// </summary>
        public bool IsValidNetworkID()
        {
            return !m_isBlank && IsClassABC() && (m_address & ~ClassfulMask(m_address)) == 0;
        }

        public bool IsValidMulticastAddress()
        {
            return !m_isBlank && First >= 224 && First <= 239;
        }

        public bool IsValidLoopbackAddress()
        {
            return !m_isBlank && First == 127;
        }

        public bool IsValidUnitCastIPAddr()
        {
            // First octet 1-223 without 127, so 0.x.x.x and 224 and above fail.
            return !m_isBlank && IsClassABC() && First != 127;
        }

        /// <summary>
        /// A unicast address whose host part under the mask is neither all zeros nor all ones.
        /// </summary>
        public bool IsValidUnitCastIPAddr(IIPAddress SubnetMask)
        {
            uint hostMask = ~SubnetMask.ToUInt32();
            uint host = m_address & hostMask;
            return IsValidUnitCastIPAddr() && (hostMask == 0 || (host != 0 && host != hostMask));
        }

        /// <summary>
        /// 10.0.0.0/8, 172.16.0.0/12 or 192.168.0.0/16.
        /// </summary>
        public bool IsAddressInPrivateDomain()
        {
            // (Second & 0xF0) == 16 holds for second octets 16-31.
            return !m_isBlank
                && (First == 10 || (First == 172 && (Second & 0xF0) == 16) || (First == 192 && Second == 168));
        }

        private bool IsClassABC()
        {
            return First > 0 && First < 224;
        }

        private static uint ClassfulMask(uint address)
        {
            uint first = address >> 24;
            // Below 128 gives class A, 128-191 class B, and anything higher, 224 and up included,
            // the class C mask.
            return first < 128 ? 0xFF000000 : first < 192 ? 0xFFFF0000 : 0xFFFFFF00;
        }

        #endregion

        public uint ToUInt32()
        {
            return m_address;
        }

        #region Properties

        public byte First
        {
            get { return GetOctet(24); }
            set { SetOctet(24, value); }
        }

        public byte Second
        {
            get { return GetOctet(16); }
            set { SetOctet(16, value); }
        }

        public byte Third
        {
            get { return GetOctet(8); }
            set { SetOctet(8, value); }
        }

        public byte Fourth
        {
            get { return GetOctet(0); }
            set { SetOctet(0, value); }
        }

        public bool IsBlank
        {
            get { return m_isBlank; }
        }

        private byte GetOctet(int shift)
        {
            return (byte)(m_address >> shift);
        }

        private void SetOctet(int shift, byte value)
        {
            // Clears the octet and ORs in the new byte, then goes through Set: setting First on a
            // blank address gives a non-blank x.0.0.0 and raises ValueChanged.
            Set((m_address & ~(0xFFu << shift)) | ((uint)value << shift));
        }

        #endregion

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// The dotted-quad form; with showBlankAsEmpty a blank address gives an empty string.
        /// </summary>
        public string ToString(bool showBlankAsEmpty)
        {
            if (m_isBlank && showBlankAsEmpty)
            {
                return string.Empty;
            }
            return string.Format("{0}.{1}.{2}.{3}", First, Second, Third, Fourth);
        }

        public override bool Equals(object rhs)
        {
            IIPAddress other = rhs as IIPAddress;
            // Any IIPAddress implementation can be equal; a blank address never equals a non-blank
            // 0.0.0.0.
            return other != null && other.IsBlank == m_isBlank && other.ToUInt32() == m_address;
        }

        public override int GetHashCode()
        {
            // The hash ignores the blank flag, which is consistent with Equals because equal
            // addresses share the value.
            return m_address.GetHashCode();
        }

        public bool LessThan(IIPAddress rhs)
        {
            return m_address < rhs.ToUInt32();
        }

        public bool GreaterThan(IIPAddress rhs)
        {
            return m_address > rhs.ToUInt32();
        }

        /// <summary>
        /// Two addresses are equal when both hold the same value, or both are blank.
        /// </summary>
        public static bool operator ==(IPAddress lhs, IPAddress rhs)
        {
            // Two null references are equal; a null and a non-null are not.
            return object.ReferenceEquals(lhs, rhs) || (!object.ReferenceEquals(lhs, null) && lhs.Equals(rhs));
        }

        public static bool operator !=(IPAddress lhs, IPAddress rhs)
        {
            return !(lhs == rhs);
        }

        public static bool operator <(IPAddress lhs, IPAddress rhs)
        {
            // Compares raw values only, so a blank address orders as 0; lhs must not be null.
            return lhs.LessThan(rhs);
        }

        public static bool operator >(IPAddress lhs, IPAddress rhs)
        {
            return lhs.GreaterThan(rhs);
        }

        public IIPAddress And(IIPAddress rhs)
        {
            return new IPAddress(m_address & rhs.ToUInt32());
        }

        public IIPAddress Or(IIPAddress rhs)
        {
            return new IPAddress(m_address | rhs.ToUInt32());
        }
    }
}
