/*
 * Connection links two endpoint objects with an integer weight and an optional source object, and
 * saves them through custom serialization. GetObjectData writes a version number next to the four
 * fields. The deserializing constructor reads that number back and restores the fields only if the
 * version matches or SerializationHelper reports it as supported; otherwise it throws. Endpoint
 * queries match either by reference identity or by assignable type. Clone builds a new Connection
 * around the same endpoint, weight and source references, so the original and the copy share their
 * endpoint objects.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Diagnostics;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.Core
{
    [Serializable()]
    [DebuggerDisplay("StartObject = {StartObject is TorteMex.PPS.CPA.Contracts.IStation ? ((TorteMex.PPS.CPA.Contracts.IStation)StartObject).Name : StartObject is TorteMex.PPS.CPA.Contracts.IWaveform ? ((TorteMex.PPS.CPA.Contracts.IWaveform)StartObject).GetAssociatedNetwork().Name : StartObject is TorteMex.PPS.CPA.Contracts.IWaveformFeature ? ((TorteMex.PPS.CPA.Contracts.IWaveformFeature)StartObject).ExtendedWaveform.GetAssociatedNetwork().Name : StartObject} EndObject = {EndObject is TorteMex.PPS.CPA.Contracts.IStation ? ((TorteMex.PPS.CPA.Contracts.IStation)EndObject).Name : EndObject is TorteMex.PPS.CPA.Contracts.IWaveform ? ((TorteMex.PPS.CPA.Contracts.IWaveform)EndObject).GetAssociatedNetwork().Name : EndObject is TorteMex.PPS.CPA.Contracts.IWaveformFeature ? ((TorteMex.PPS.CPA.Contracts.IWaveformFeature)EndObject).ExtendedWaveform.GetAssociatedNetwork().Name : EndObject}")]
    public class Connection : IConnection, ISerializable
    {
        /// <summary>
        /// Type key passed to SerializationHelper.IsVersionSupported when the stream holds no
        /// version entry of this class's own.
        /// </summary>
        private const string TYPE_NAME = "ConnectionCollection";
        private const string SERIALIZATION_IDENTIFIER = "ConnectionSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_A = "ObjectA";
        private const string SERIALIZATION_B = "ObjectB";
        private const string SERIALIZATION_WEIGHT = "Weight";
        private const string SERIALIZATION_SOURCE = "Source";

        private object m_a;
        private object m_b;
        private int m_weight;
        private object m_source;
        /// <summary>
        /// Stays -1 when the stream has no version entry, so the check below is left to
        /// SerializationHelper.
        /// </summary>
        private int m_serializationVersion = -1;

        public Connection(object a, object b, int weight) : this(a, b, weight, null) { }
        public Connection(object a, object b, int weight, object source)
        {
            m_a = a;
            m_b = b;
            m_weight = weight;
            m_source = source;
        }

        public Connection(SerializationInfo info, StreamingContext context)
        {
            // SerializationInfo.GetInt32 throws SerializationException when the key is absent; it
            // is traced and swallowed so that data without the key can still pass the helper's
            // version check.
            try
            {
                m_serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }

            // With a version of 1 the helper is never consulted; with -1 (no key) or any other
            // number, the helper alone decides whether the four fields are read.
            if (m_serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_a = info.GetValue(SERIALIZATION_A, typeof(object));
                m_b = info.GetValue(SERIALIZATION_B, typeof(object));
                m_weight = info.GetInt32(SERIALIZATION_WEIGHT);
                m_source = info.GetValue(SERIALIZATION_SOURCE, typeof(object));
            }
            else
            {
                // The reported version is -1 when the stream carried no version entry at all.
                throw new UnsupportedObjectVersionException(this.GetType(), m_serializationVersion);
            }
        }

        #region ISerializable Members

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

        public object StartObject
        {
            get
            {
                return m_a;
            }
            set
            {
                m_a = value;
            }
        }
        public object EndObject
        {
            get
            {
                return m_b;
            }
            set
            {
                m_b = value;
            }
        }
        public Int32 Weight
        {
            get
            {
                return m_weight;
            }
            set
            {
                m_weight = value;
            }
        }

        public object Source
        {
            get
            {
                return m_source;
            }
            set
            {
                m_source = value;
            }
        }

        /// <summary>
        /// The order of the pair does not matter: a connection from s1 to s2 matches both (s1, s2)
        /// and (s2, s1). Matching is by identity, so a distinct but equal object does not match.
        /// </summary>
        public bool ContainsEndpoints(object x, object y)
        {
            return (object.ReferenceEquals(this.StartObject, x) && object.ReferenceEquals(this.EndObject, y) ||
                (object.ReferenceEquals(this.EndObject, x) && object.ReferenceEquals(this.StartObject, y)));
        }

        public bool ContainsEndpoint(object x)
        {
            return (object.ReferenceEquals(this.StartObject, x) || object.ReferenceEquals(this.EndObject, x));
        }

        /// <summary>
        /// Unlike the object overload, this check is directional: start is tested only against
        /// StartObject and end only against EndObject. A null endpoint makes GetType throw
        /// NullReferenceException.
        /// </summary>
        public bool ContainsEndpoints(Type start, Type end)
        {
            return (start.IsAssignableFrom(this.StartObject.GetType()) &&
                end.IsAssignableFrom(this.EndObject.GetType()));
        }

        /// <summary>
        /// Matches when either endpoint is of type x or derives from or implements it, e.g. an
        /// interface type matches any implementing endpoint.
        /// </summary>
        public bool ContainsEndpoint(Type x)
        {
            return (x.IsAssignableFrom(this.StartObject.GetType()) ||
                x.IsAssignableFrom(this.EndObject.GetType()));
        }

        /// <summary>
        /// With object-typed operands == compares references, as in the other overloads. The loop
        /// stops at the first hit, and an empty array yields false.
        /// </summary>
        public bool ContainsEndpoint(Object[] obj)
        {
            Boolean retVal = false;
            for (Int32 x = 0; x < obj.Length; x++)
                if (this.StartObject == obj[x] || this.EndObject == obj[x])
                {
                    retVal = true;
                    break;
                }
            return retVal;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Only the references are copied; the endpoints, weight and source are passed to the
        /// constructor as they stand.
        /// </summary>
        public IConnection Clone()
        {
            return new Connection(this.StartObject, this.EndObject, this.Weight, this.Source);
        }

        #endregion

    }
}
