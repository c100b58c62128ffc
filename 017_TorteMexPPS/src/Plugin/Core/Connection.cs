using System;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using System.Runtime.Serialization;
using System.Diagnostics;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// A connection object for graph algorithms
    /// </summary>
    [Serializable]
    [DebuggerDisplay("StartObject = {StartObject is IStation ? ((IStation)StartObject).Name : StartObject is IWaveform ? ((IWaveform)StartObject).GetAssociatedNetwork().Name : StartObject is IWaveformFeature ? ((IWaveformFeature)StartObject).ExtendedWaveform.GetAssociatedNetwork().Name : StartObject} EndObject = {EndObject is IStation ? ((IStation)EndObject).Name : EndObject is IWaveform ? ((IWaveform)EndObject).GetAssociatedNetwork().Name : EndObject is IWaveformFeature ? ((IWaveformFeature)EndObject).ExtendedWaveform.GetAssociatedNetwork().Name : EndObject}")]
    public class Connection : IConnection, ISerializable
    {
        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a">First endpoint</param>
        /// <param name="b">Second endpoint</param>
        /// <param name="weight">Weigth for the connection (distance between connections)</param>
        public Connection(object a, object b, int weight)
            : this(a, b, weight, null)
        {

        }
        #endregion Public Methods

        /// <summary>
        /// This type name is shared with the collection class and is the name given to the
        /// version-support check.
        /// </summary>
        const string TYPE_NAME = "ConnectionCollection";
        const string SERIALIZATION_IDENTIFIER = "ConnectionSerializationVersion";
        const int SERIALIZATION_VERSION = 1;
        const string SERIALIZATION_A = "ObjectA";
        const string SERIALIZATION_B = "ObjectB";
        const string SERIALIZATION_WEIGHT = "Weight";
        const string SERIALIZATION_SOURCE = "Source";
        private object m_a;
        private object m_b;
        private int m_weight;
        private object m_source;
        private int m_serializationVersion = -1;

        public Connection(object a, object b, int weight, object source)
        {
            m_a = a;
            m_b = b;
            m_weight = weight;
            m_source = source;
        }

        public Connection(SerializationInfo info, StreamingContext context)
        {
            try
            { m_serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER); }
            catch (SerializationException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            // Load fails unless the stored version is 1 or the helper reports the version as
            // supported, and there is no fallback for missing data.
            if (m_serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_a = info.GetValue(SERIALIZATION_A, typeof(object));
                m_b = info.GetValue(SERIALIZATION_B, typeof(object));
                m_weight = info.GetInt32(SERIALIZATION_WEIGHT);
                m_source = info.GetValue(SERIALIZATION_SOURCE, typeof(object));
            }
            else
            {
                throw new UnsupportedObjectVersionException(this.GetType(), m_serializationVersion);
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Serialize the object for persistence
        /// </summary>
        /// <param name="info">A collection of name-value pairs</param>
        /// <param name="context">The context in which the object should be serialized</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Initialize(this, info);

            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_A, m_a);
            info.AddValue(SERIALIZATION_B, m_b);
            info.AddValue(SERIALIZATION_WEIGHT, m_weight);
            info.AddValue(SERIALIZATION_SOURCE, m_source);
        }
        #endregion

        #region IConnection Members
        /// <summary>
        /// First connection endpoint
        /// </summary>
        public object StartObject
        {
            get { return m_a; }
            set { m_a = value; }
        }

        /// <summary>
        /// Second connection endpoint
        /// </summary>
        public object EndObject
        {
            get { return m_b; }
            set { m_b = value; }
        }

        /// <summary>
        /// Weight of the connection (distance between endpoints)
        /// </summary>
        public int Weight
        {
            get { return m_weight; }
            set { m_weight = value; }
        }

        /// <summary>
        /// Source of the connection
        /// </summary>
        public object Source
        {
            get { return m_source; }

            set { m_source = value; }
        }

        /// <summary>
        /// Check if connection has endpoints \a x and \a y
        /// </summary>
        /// <param name="x"> First endpoint</param>
        /// <param name="y">Second endpoint</param>
        /// <returns>True if connections has endpoint, false otherwise</returns>
        public bool ContainsEndpoints(object x, object y)
        {
            // Either direction counts as a match here, and objects are compared by reference.
            return (ReferenceEquals(StartObject, x) && ReferenceEquals(EndObject, y)) ||
                (ReferenceEquals(EndObject, x) && ReferenceEquals(StartObject, y));
        }

        /// <summary>
        /// Check if connection has endpoint \a x 
        /// </summary>
        /// <param name="x">Endpoint</param>
        /// <returns>True if connection has endpoint, false otherwise</returns>
        public bool ContainsEndpoint(object x)
        {
            return ReferenceEquals(StartObject, x) || ReferenceEquals(EndObject, x);
        }

        /// <summary>
        /// Check if connection has endpoints of specified types
        /// </summary>
        /// <param name="start">First endpoint type</param>
        /// <param name="end">Second endpoint type</param>
        /// <returns>True if connection has endpoint types, false otherwise</returns>
        public bool ContainsEndpoints(Type start, Type end)
        {
            // The start and end types are checked in order, and a null endpoint throws at GetType.
            return start.IsAssignableFrom(StartObject.GetType()) && end.IsAssignableFrom(EndObject.GetType());
        }

        /// <summary>
        /// Check if connection has endpoints of specified type
        /// </summary>
        /// <param name="x">Endpoint type</param>
        /// <returns>True if connection has endpoint types, false otherwise</returns>
        public bool ContainsEndpoint(Type x)
        {
            // This throws if either endpoint is null, because GetType is called on both.
            return x.IsAssignableFrom(StartObject.GetType()) || x.IsAssignableFrom(EndObject.GetType());
        }

        /// <summary>
        /// Check if connection has any of endpoints in specified array 
        /// </summary>
        /// <param name="obj">An array of endpoint</param>
        /// <returns>True if connection has any of endpoints, false otherwise</returns>
        public bool ContainsEndpoint(object[] obj)
        {
            bool result = false;
            for (int i = 0; i < obj.Length; i++)
            {
                // The == comparison on object is reference equality, the same rule the other
                // overloads use.
                if (StartObject == obj[i] || EndObject == obj[i])
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Create a clone of this connection
        /// </summary>
        /// <returns></returns>
        public IConnection Clone()
        {
            // The copy is shallow: the endpoint and source objects are shared with the original
            // connection.
            return new Connection(StartObject, EndObject, Weight, Source);
        } 
        #endregion
    }
}
