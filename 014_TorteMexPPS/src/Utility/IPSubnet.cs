using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Holds a subnet, subnet mask, gateway and metric.  Only valid for IPv4
    /// addresses.
    /// </summary>
    [Serializable]
    public class IPSubnet : ICloneable, Core.Contracts.ISubnet2, Core.Contracts.ISubnet
    {
        /// <summary>
        /// TYPE_NAME and the version numbers are passed to SerializationHelper when the version
        /// entry itself can't be read from the stream.
        /// </summary>
        private const string TYPE_NAME = "IPSubnet";
        private const string SERIALIZATION_IDENTIFIER = "IPSubnetSerializationVersion";
        /// <summary>
        /// Version 2 stores addresses as UInt32 values and includes the gateway; version 1 stored
        /// address objects and had no gateway. Raising this number needs a matching branch in the
        /// deserialization constructor.
        /// </summary>
        private const int SERIALIZATION_VERSION = 2;
        private const string SERIALIZATION_SUBNET = "m_subnet";
        private const string SERIALIZATION_MASK = "m_mask";
        private const string SERIALIZATION_GATEWAY = "m_gateway";
        private const string SERIALIZATION_METRIC = "m_derivedMetric";
        private Core.Contracts.IIPAddress m_subnet;
        private Core.Contracts.IIPAddress m_mask;
        private Core.Contracts.IIPAddress m_gateway;
        private int m_derivedMetric;
        /// <summary>
        /// Set only by the deserialization constructor; -1 means no version entry was found in the
        /// stream.
        /// </summary>
        private int m_serializationVersion = -1;

        public IPSubnet()
        {
            Initialize();
        }

        public IPSubnet(
            Core.Contracts.IIPAddress destination, 
            Core.Contracts.IIPAddress mask, 
            int derivedMetric) : this(destination, mask, IPAddresses._0_0_0_0, derivedMetric)
        {
        }

        /// <summary>
        /// Uses the same default gateway as above, passed as text so that the four-string
        /// constructor builds it.
        /// </summary>
        public IPSubnet(
            string subnet, 
            string mask, 
            int derivedMetric) : this(subnet, mask, IPAddresses._0_0_0_0.ToString(), derivedMetric)
        {
        }

        public IPSubnet(
            Core.Contracts.IIPAddress destination,
            Core.Contracts.IIPAddress mask, 
            Core.Contracts.IIPAddress gateway, 
            int derivedMetric)
        {
            this.m_subnet = new IPAddress(destination);
            this.m_mask = new IPAddress(mask);
            this.m_gateway = new IPAddress(gateway);
            this.m_derivedMetric = derivedMetric;
        }

        public IPSubnet(
            string subnet, 
            string mask, 
            string gateway, 
            int derivedMetric)
        {
            this.m_subnet = new IPAddress(subnet);
            this.m_mask = new IPAddress(mask);
            this.m_gateway = new IPAddress(gateway);
            this.m_derivedMetric = derivedMetric;
        }

        /// <summary>
        /// Fills the fields through Set, so an ISubnet that isn't an ISubnet2 gets an empty
        /// IPAddress gateway rather than 0.0.0.0.
        /// </summary>
        public IPSubnet(Core.Contracts.ISubnet subnet)
        {
            this.Set(subnet);
        }

        /// <summary>
        /// Used by the default constructor, and by deserialization when no version entry exists; it
        /// gives empty addresses and metric 0.
        /// </summary>
        private void Initialize()
        {
            this.m_subnet = new IPAddress();
            this.m_mask = new IPAddress();
            this.m_gateway = new IPAddress();
            this.m_derivedMetric = 0;
        }

        /// <summary>
        /// Sets the values stored within this subnet based on the supplied interface.
        /// </summary>
        /// <param name="subnet">ISubnet whose values will be copied.</param>
        public void Set(Core.Contracts.ISubnet subnet)
        {
            this.m_subnet = new IPAddress(subnet.Subnet);
            this.m_mask = new IPAddress(subnet.Mask);
            // Only ISubnet2 carries a gateway; a plain ISubnet gets a default-constructed
            // IPAddress instead.
            this.m_gateway = (subnet is Core.Contracts.ISubnet2) ? 
                new IPAddress(((Core.Contracts.ISubnet2)subnet).Gateway) : new IPAddress();
            this.m_derivedMetric = subnet.DerivedMetric;
        }

        #region System.Object Overloads

        public override string ToString()
        {
            // If any field is null, an empty string is returned rather than partial text.
            // Otherwise the output reads subnet/mask/gateway[metric], so a metric of 5 ends in
            // "[5]".
            if (m_subnet != null && m_mask != null && m_gateway != null)
            {
                return String.Format("{0}/{1}/{2}[{3}]",
                    this.m_subnet, this.m_mask, this.m_gateway, this.m_derivedMetric);
            }
            else
            {
                return String.Empty;
            }
        }
        #endregion

        #region Contracts.ISubnet

        /// <summary>
        /// Read-only access to destination IP Address represented by this subnet.
        /// </summary>
        public Core.Contracts.IIPAddress Subnet
        {
            get { return this.m_subnet; }
        }

        /// <summary>
        /// Read-only access to mask for this subnet.
        /// </summary>
        public Core.Contracts.IIPAddress Mask
        {
            get { return this.m_mask; }
        }

        /// <summary>
        /// Read-only access to gateway for this subnet.
        /// </summary>
        public Core.Contracts.IIPAddress Gateway
        {
            get { return this.m_gateway; }
        }

        /// <summary>
        /// Read-only access to derived metric for this subnet.
        /// </summary>
        public int DerivedMetric
        {
            get { return this.m_derivedMetric; }
        }

        #endregion
        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        public object Clone()
        {
            return new IPSubnet(this);
        }

        #endregion
        #region System.Object Equality Methods

        public override bool Equals(object other)
        {
            return IPSubnet.Equals(this, other);
        }

        /// <summary>
        /// Hides Object.Equals(object, object). Two nulls are equal, and a null or a non-IPSubnet
        /// on either side otherwise gives false. The metric is compared as a plain int.
        /// </summary>
        public static bool Equals(object lhsObj, object rhsObj)
        {
            bool isEqual = false;
            IPSubnet lhsSp = lhsObj as IPSubnet;
            IPSubnet rhsSp = rhsObj as IPSubnet;
            if (lhsObj == null && rhsObj == null)
            {
                isEqual = true;
            }
            else if (lhsSp != null && rhsSp != null)
            {
                // The addresses are compared by value through Object.Equals, so two subnets built
                // from the same text compare equal.
                isEqual =
                    Object.Equals(lhsSp.m_mask, rhsSp.m_mask) &&
                    Object.Equals(lhsSp.m_subnet, rhsSp.m_subnet) &&
                    Object.Equals(lhsSp.m_gateway, rhsSp.m_gateway) &&
                    lhsSp.m_derivedMetric == rhsSp.m_derivedMetric;
            }
            return isEqual;
        }

        public static bool operator ==(IPSubnet lhs, object rhs)
        {
            bool isEqual = false;
            // ReferenceEquals covers both the same instance and both sides null. The (object) cast
            // below keeps the null test from calling this operator again and recursing.
            if (Object.ReferenceEquals(lhs, rhs))
            {
                isEqual = true;
            }
            else if ((object)lhs != null && rhs != null)
            {
                isEqual = IPSubnet.Equals(lhs, rhs);
            }
            return isEqual;
        }

        public static bool operator !=(IPSubnet lhs, object rhs)
        {
            return !(lhs == rhs);
        }

        #endregion
        #region Serialization Members

        protected IPSubnet(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // A stream with no version entry throws SerializationException, which is only
                // traced. The version stays at -1, so the checks below can try SerializationHelper
                // or fall back to defaults.
                m_serializationVersion = info.GetInt32(IPSubnet.SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException ex)
            {
                Trace.WriteLine(ex.Message);
            }

            if (m_serializationVersion == SERIALIZATION_VERSION 
                || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                // Version 2 layout: GetObjectData wrote the addresses as UInt32 values, and they
                // are rebuilt from those numbers.
                m_subnet = new IPAddress(info.GetUInt32(SERIALIZATION_SUBNET));
                m_mask = new IPAddress(info.GetUInt32(SERIALIZATION_MASK));
                m_gateway = new IPAddress(info.GetUInt32(SERIALIZATION_GATEWAY));
                m_derivedMetric = info.GetInt32(SERIALIZATION_METRIC);
            }
            else if (m_serializationVersion == 1 
                || SerializationHelper.IsVersionSupported(info, TYPE_NAME, 1))
            {
                // The version 1 layout stored the address objects themselves and no gateway, so
                // the gateway is filled with 0.0.0.0.
                m_subnet = (Core.Contracts.IIPAddress)info.GetValue(SERIALIZATION_SUBNET, typeof(Object));
                m_mask = (Core.Contracts.IIPAddress)info.GetValue(SERIALIZATION_MASK, typeof(Object));
                m_gateway = new IPAddress(IPAddresses._0_0_0_0.ToString());
                m_derivedMetric = info.GetInt32(SERIALIZATION_METRIC);
            }
            else if (m_serializationVersion == -1)
            {
                // No version was found and SerializationHelper supports neither layout, so
                // defaults are used instead of failing.
                Initialize();
            }
            else
            {
                // A version number was read but it matches neither 1 nor 2, so loading is refused.
                throw new UnsupportedObjectVersionException(GetType(), m_serializationVersion);
            }
        }

        public void GetObjectData(
            SerializationInfo info, 
            StreamingContext context)
        {
            // Writes the same keys and version that the version 2 branch of the deserialization
            // constructor reads. Changing a key or a value type here stops existing streams from
            // loading.
            SerializationHelper.Initialize(this, info);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_SUBNET, this.m_subnet.ToUInt32());
            info.AddValue(SERIALIZATION_MASK, this.m_mask.ToUInt32());
            info.AddValue(SERIALIZATION_GATEWAY, this.m_gateway.ToUInt32());
            info.AddValue(SERIALIZATION_METRIC, this.m_derivedMetric);
        }

        #endregion
    }
}
