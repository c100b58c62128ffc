/*
 * Keeps five headset attenuation steps in one array and moves them to and from an attenuation XML
 * element and binary serialization. The array index ties every path together: index 0 is RxAudio
 * in the properties, rx-audio in XML_ATTRS and RxAudio in SERIALIZATION_NAMES, and so on up to
 * index 4 for PDA audio. The three lists must therefore keep the same order and length. FromXml
 * overwrites only values whose attribute is present, and a stream with no accepted version leaves
 * the array at zeros.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using TorteMex.PPS.Core;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// The attenuation, in steps, of each audio the headset plays: received audio, indications,
    /// sidetone, beeps and PDA audio.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(SimpleConverter))]
    public class ParamsAttenuation : Configuration<HeadsetAdvanced>
    {
        /// <summary>
        /// These five attribute names are gathered in XML_ATTRS, in the same order as m_values.
        /// </summary>
        private const string XML_ATTENUATION_NODE = "attenuation";
        private const string XML_RX_AUDIO_ATTR = "rx-audio";
        private const string XML_INDICATION_ATTR = "indication";
        private const string XML_SIDETONE_ATTR = "sidetone";
        private const string XML_BEEPS_ATTR = "beeps";
        private const string XML_PDA_AUDIO_ATTR = "pda-audio";

        private const string TYPE_NAME = "ParamsAttenuation";
        private const string SERIALIZATION_IDENTIFIER = TYPE_NAME + "SerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        /// <summary>
        /// Binary keys for the five values, index for index with m_values; a key absent from a
        /// stream makes GetInt32 throw a SerializationException.
        /// </summary>
        private static readonly string[] SERIALIZATION_NAMES = { "RxAudio", "Indication", "Sidetone", "Beeps", "PdaAudio" };

        // RxAudio, Indication, Sidetone, Beeps, PdaAudio
        private int[] m_values = new int[5];

        public ParamsAttenuation(HeadsetAdvanced parent) : base(parent)
        {
        }

        /// <summary>
        /// Clone gives this copy its own array, so changing one headset's attenuation leaves the
        /// other's unchanged.
        /// </summary>
        public ParamsAttenuation(HeadsetAdvanced parent, ParamsAttenuation other) : base(parent, other)
        {
            m_values = (int[])other.m_values.Clone();
        }

        [DisplayOrder(10)]
        public int RxAudio
        {
            get { return m_values[0]; }
            set { m_values[0] = value; }
        }

        [DisplayOrder(20)]
        public int Indication
        {
            get { return m_values[1]; }
            set { m_values[1] = value; }
        }

        [DisplayOrder(30)]
        public int Sidetone
        {
            get { return m_values[2]; }
            set { m_values[2] = value; }
        }

        [DisplayOrder(40)]
        public int Beeps
        {
            get { return m_values[3]; }
            set { m_values[3] = value; }
        }

        /// <summary>
        /// Not used on this platform, so not shown.
        /// </summary>
        [Browsable(false)]
        public int PdaAudio
        {
            get { return m_values[4]; }
            set { m_values[4] = value; }
        }

        /// <summary>
        /// Its order must match m_values, so XML_ATTRS[2] is sidetone and pairs with Sidetone's
        /// m_values[2].
        /// </summary>
        private static readonly string[] XML_ATTRS = { XML_RX_AUDIO_ATTR, XML_INDICATION_ATTR, XML_SIDETONE_ATTR, XML_BEEPS_ATTR, XML_PDA_AUDIO_ATTR };

        /// <summary>
        /// Writes all five values, PdaAudio included though it is hidden; for example, RxAudio 3
        /// with the rest at 0 gives rx-audio "3" and the other four attributes "0".
        /// </summary>
        public override void ToXml(XmlNode parentNode)
        {
            XmlElement attenuationNode = parentNode.OwnerDocument.CreateElement(XML_ATTENUATION_NODE);
            for (int i = 0; i < XML_ATTRS.Length; i++)
            {
                attenuationNode.SetAttribute(XML_ATTRS[i], m_values[i].ToString(CultureInfo.InvariantCulture));
            }
            parentNode.AppendChild(attenuationNode);
        }

        /// <summary>
        /// False when the attenuation element is missing; a missing attribute keeps its value.
        /// </summary>
        public bool FromXml(XmlNode parentNode)
        {
            XmlElement attenuationNode = parentNode.SelectSingleNode(XML_ATTENUATION_NODE) as XmlElement;
            if (attenuationNode == null)
            {
                return false;
            }
            for (int i = 0; i < XML_ATTRS.Length; i++)
            {
                if (attenuationNode.HasAttribute(XML_ATTRS[i]))
                {
                    // Convert.ToInt32 throws a FormatException for empty or non-numeric text.
                    m_values[i] = Convert.ToInt32(attenuationNode.GetAttribute(XML_ATTRS[i]), CultureInfo.InvariantCulture);
                }
            }
            return true;
        }

        protected ParamsAttenuation(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // -1 marks a stream without the version key; GetInt32 throws a SerializationException
            // when the key is missing, and that exception is caught and traced.
            int serializationVersion = -1;
            try
            {
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }
            // Reads the five values when the version is 1 or SerializationHelper reports version 1
            // as supported; a stream with neither keeps the zeros of the array's field
            // initializer.
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                for (int i = 0; i < SERIALIZATION_NAMES.Length; i++)
                {
                    m_values[i] = info.GetInt32(SERIALIZATION_NAMES[i]);
                }
            }
            else if (serializationVersion != -1)
            {
                // A recorded version other than 1 that SerializationHelper does not accept stops
                // deserialization.
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Writes the helper's version record, then the version key, then the five values under
        /// SERIALIZATION_NAMES, which are the keys the serialization constructor reads back.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            for (int i = 0; i < SERIALIZATION_NAMES.Length; i++)
            {
                info.AddValue(SERIALIZATION_NAMES[i], m_values[i]);
            }
        }
    }
}
