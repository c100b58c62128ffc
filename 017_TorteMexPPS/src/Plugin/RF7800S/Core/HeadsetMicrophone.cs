#region Headers

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;

using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Utility;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.Validation;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.Plugin.Core;

#endregion Headers

namespace TorteMex.PPS.Plugin.RF7800S.Core
{

    /// <summary>
    /// Headset Microphone configuration (RF-7800H-MP)
    /// </summary>
    [TypeConverter(typeof(SimpleConverter))]
    [Serializable]
    public class HeadsetMicrophone : Configuration<Headset>
    {
    	#region Data

        /// <summary>
        /// Both attributes are written on a single "mic" element, in the order bias-enable then
        /// differential.
        /// </summary>
        private const string XML_MIC_NODE = "mic";
        private const string XML_BIAS_ATTR = "bias-enable";
        private const string XML_DIFFERENTIAL_ATTR = "differential";

        private const string TYPE_NAME = "HeadsetMicrophone";
        private const string SERIALIZATION_IDENTIFIER = "HeadsetMicrophoneSerializationVersion";
        private const string SERIALIZATION_DIFFERENTIAL = "Differential";
        private const string SERIALIZATION_BIAS = "Bias";
        private const int SERIALIZATION_VERSION = 1;

        /// <summary>
        /// Determines the DIN configuration
        /// </summary>
        protected bool m_differential = true;                    

        /// <summary>
        /// Configures the mic bias on DIN10 Pin 2
        /// </summary>
        protected bool m_bias = true;


        // variable used to determine the version, if any, of the object when it is deserialized
        // this provides a means to do version control
        private int serializationVersion = -1;

        #endregion Data
    	
        #region Construction

        /// <summary>
        /// Infrastructure.
        /// Initializes a new instance of the <see cref="HeadsetMicrophone"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public HeadsetMicrophone(Headset parent) : base (parent) 
        {
        }

        /// <summary>
        /// Infrastructure.
        /// Initializes a new instance of the <see cref="HeadsetMicrophone"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="other">The other TorteMex.PPS.Plugin.RF7800S.Core.Headset.HeadsetMicrophone.</param>
        public HeadsetMicrophone(Headset parent, HeadsetMicrophone other) : base (parent, other)
        {
            // The copy constructor takes both flags from the source; parenting and other shared
            // state are handled by the base constructor.
            m_differential = other.m_differential;
            m_bias = other.m_bias;
        }
    	
        #endregion Construction

        #region Accessors / Mutators

        // Metadata
        [DisplayOrder(10)]	
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool Differential
        {
            get { return m_differential; }
            set { m_differential = value; }
        }

        // Metadata
        [DisplayOrder(20)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool Bias
        {
            get { return m_bias; }
            set { m_bias = value; }
        }
        #endregion Accessors / Mutators

    	#region Methods

        /// <summary>
        /// Writes one "mic" child element under parentNode, with both flags rendered by
        /// BooleanTranslator.
        /// </summary>
        public override void ToXml(XmlNode parentNode)
        {
            XmlDocument document = parentNode.OwnerDocument;

            XmlElement micNode = document.CreateElement(XML_MIC_NODE);
            
            XmlAttribute biasEnableAttribute = document.CreateAttribute(XML_BIAS_ATTR);
            biasEnableAttribute.Value = TorteMex.PPS.Utility.BooleanTranslator.BooleanToTrueFalse(m_bias);
            micNode.Attributes.Append(biasEnableAttribute);

            XmlAttribute differentialAttribute = document.CreateAttribute(XML_DIFFERENTIAL_ATTR);
            differentialAttribute.Value = TorteMex.PPS.Utility.BooleanTranslator.BooleanToTrueFalse(m_differential);
            micNode.Attributes.Append(differentialAttribute);

            parentNode.AppendChild(micNode);
        }

        /// <summary>
        /// Returns false only when the mic element is missing.
        /// </summary>
        public bool FromXml(XmlNode parentNode)
        {
            bool status = true;
            XmlNode micNode = parentNode.SelectSingleNode(XML_MIC_NODE);
            if (micNode != null)
            {
                // Each attribute is indexed without a null check, so a mic element lacking either
                // attribute throws instead of returning false.
                m_bias = TorteMex.PPS.Utility.BooleanTranslator.TrueFalseToBoolean(micNode.Attributes[XML_BIAS_ATTR].Value);
                m_differential = TorteMex.PPS.Utility.BooleanTranslator.TrueFalseToBoolean(micNode.Attributes[XML_DIFFERENTIAL_ATTR].Value);
            }
            else
            {
                status = false;
            }

            return status;
        }

        #endregion Methods

        #region Serialization

        /// <summary>
        /// Seeds the object with its persisted data.
        /// Serialization does not fight for public interfaces; it grabs them however possible, so go together with readonly/private flags if possible.
        /// Provides infrastructure for serialization
        /// </summary>
        /// <param name="info">Persisted data container</param>
        /// <param name="context">The context for streaming the object</param>
        protected HeadsetMicrophone(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            try
            {
                // A stream that has no version key leaves serializationVersion at -1.
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }

            // Handle the various versions of the config object
            if(serializationVersion == SERIALIZATION_VERSION ||
                SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_differential = info.GetBoolean(SERIALIZATION_DIFFERENTIAL);
                m_bias = info.GetBoolean(SERIALIZATION_BIAS);
            }
            // Serialization ver 0 is no longer supported.
            else if (serializationVersion == -1)
            {
                // Unversioned streams keep the field defaults, with both flags true.
                return;
            }
            else
            {
                // Any version other than 1 or -1, whether older or newer, is rejected.
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Implements <see cref="System.Runtime.Serialization.ISerializable" />
        /// </summary>
        /// <param name="info">Serialization info provided at runtime</param>
        /// <param name="context">Streaming context for serialization</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //persist base info
            base.GetObjectData(info, context);

            // Registers this type's version in the shared supported-version table, which
            // IsVersionSupported reads when deserializing.
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);

            // persist this level's changes
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_DIFFERENTIAL, m_differential);
            info.AddValue(SERIALIZATION_BIAS, m_bias);
        }

        #endregion Serialization
    }
}
