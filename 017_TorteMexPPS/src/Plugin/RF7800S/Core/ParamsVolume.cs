/*
 * Keeps four headset volume settings of an AdvancedParams parent and moves them to and from a vol
 * XML element and binary serialization. Every path handles the same four fields one by one:
 * default volume, step size, repeat time and hold time. Adding a setting therefore means adding it
 * to the copy constructor, ToXml, FromXml, the serialization constructor and GetObjectData.
 * FromXml takes the element only when all four attributes are present. A stream with no accepted
 * version keeps the field initializers' values.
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
    /// The headset volume settings of a parameter set (the covert parameters).
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(SimpleConverter))]
    public class ParamsVolume : Configuration<AdvancedParams>
    {
        /// <summary>
        /// The XML names differ from the property names: VolumeStepChange is stepsize, RepeatTime
        /// is repeat_time and HoldTime is held_time.
        /// </summary>
        private const string XML_VOLUME_NODE = "vol";
        private const string XML_DEFAULT_ATTR = "default";
        private const string XML_VOLUME_CHANGE_ATTR = "stepsize";
        private const string XML_REPEAT_TIME_ATTR = "repeat_time";
        private const string XML_HOLD_TIME_ATTR = "held_time";

        private const string TYPE_NAME = "ParamsVolume";
        private const string SERIALIZATION_IDENTIFIER = TYPE_NAME + "SerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_DEFAULT_VOLUME = "DefaultVolume";
        private const string SERIALIZATION_VOLUME_STEP_CHANGE = "VolumeStepChange";
        private const string SERIALIZATION_REPEAT_TIME = "RepeatTime";
        private const string SERIALIZATION_HOLD_TIME = "HoldTime";

        /// <summary>
        /// These initial values belong to a new object, and a deserialized one keeps them when its
        /// stream carries no accepted version: volume 115, step 16, and repeat and hold 250 ms.
        /// </summary>
        protected int m_defaultVolume = 115;
        protected int m_volumeStepChange = 16;
        protected int m_repeatTime = 250;
        protected int m_holdTime = 250;

        public ParamsVolume(AdvancedParams parent) : base(parent)
        {
        }

        /// <summary>
        /// Copies all four values, so the copy can change without touching other.
        /// </summary>
        public ParamsVolume(AdvancedParams parent, ParamsVolume other) : base(parent, other)
        {
            m_defaultVolume = other.m_defaultVolume;
            m_volumeStepChange = other.m_volumeStepChange;
            m_repeatTime = other.m_repeatTime;
            m_holdTime = other.m_holdTime;
        }

        [DisplayOrder(10)]
        public int DefaultVolume
        {
            get { return m_defaultVolume; }
            set { m_defaultVolume = value; }
        }

        [DisplayOrder(20)]
        public int VolumeStepChange
        {
            get { return m_volumeStepChange; }
            set { m_volumeStepChange = value; }
        }

        /// <summary>
        /// Milliseconds, 50 to 500.
        /// </summary>
        [DisplayOrder(30)]
        public int RepeatTime
        {
            get { return m_repeatTime; }
            set { m_repeatTime = value; }
        }

        /// <summary>
        /// Milliseconds, 50 to 500.
        /// </summary>
        [DisplayOrder(40)]
        public int HoldTime
        {
            get { return m_holdTime; }
            set { m_holdTime = value; }
        }

        /// <summary>
        /// Writes all four values as invariant-culture integers; for example, the initial values
        /// give a vol element with default 115, stepsize 16, repeat_time 250 and held_time 250.
        /// </summary>
        public override void ToXml(XmlNode parentNode)
        {
            XmlElement volNode = parentNode.OwnerDocument.CreateElement(XML_VOLUME_NODE);
            volNode.SetAttribute(XML_DEFAULT_ATTR, m_defaultVolume.ToString(CultureInfo.InvariantCulture));
            volNode.SetAttribute(XML_VOLUME_CHANGE_ATTR, m_volumeStepChange.ToString(CultureInfo.InvariantCulture));
            volNode.SetAttribute(XML_REPEAT_TIME_ATTR, m_repeatTime.ToString(CultureInfo.InvariantCulture));
            volNode.SetAttribute(XML_HOLD_TIME_ATTR, m_holdTime.ToString(CultureInfo.InvariantCulture));
            parentNode.AppendChild(volNode);
        }

        /// <summary>
        /// False when the vol element or one of its attributes is missing.
        /// </summary>
        public bool FromXml(XmlNode parentNode)
        {
            XmlElement volNode = parentNode.SelectSingleNode(XML_VOLUME_NODE) as XmlElement;
            // All four attributes are checked before any is read, so a vol element without, say,
            // held_time returns false and leaves all four values as they were, unlike
            // ParamsAttenuation, which takes whatever attributes are present.
            if (volNode == null || !volNode.HasAttribute(XML_DEFAULT_ATTR) || !volNode.HasAttribute(XML_VOLUME_CHANGE_ATTR)
                || !volNode.HasAttribute(XML_REPEAT_TIME_ATTR) || !volNode.HasAttribute(XML_HOLD_TIME_ATTR))
            {
                return false;
            }
            // Convert.ToInt32 throws a FormatException for empty or non-numeric text.
            m_defaultVolume = Convert.ToInt32(volNode.GetAttribute(XML_DEFAULT_ATTR), CultureInfo.InvariantCulture);
            m_volumeStepChange = Convert.ToInt32(volNode.GetAttribute(XML_VOLUME_CHANGE_ATTR), CultureInfo.InvariantCulture);
            m_repeatTime = Convert.ToInt32(volNode.GetAttribute(XML_REPEAT_TIME_ATTR), CultureInfo.InvariantCulture);
            m_holdTime = Convert.ToInt32(volNode.GetAttribute(XML_HOLD_TIME_ATTR), CultureInfo.InvariantCulture);
            return true;
        }

        protected ParamsVolume(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // -1 means the stream has no version key; the missing key makes GetInt32 throw a
            // SerializationException, which is traced and not rethrown.
            int serializationVersion = -1;
            try
            {
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }
            // When the version is 1 or SerializationHelper accepts it, reads the four values under
            // the keys GetObjectData writes; a key missing from the stream makes GetInt32 throw.
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_defaultVolume = info.GetInt32(SERIALIZATION_DEFAULT_VOLUME);
                m_volumeStepChange = info.GetInt32(SERIALIZATION_VOLUME_STEP_CHANGE);
                m_repeatTime = info.GetInt32(SERIALIZATION_REPEAT_TIME);
                m_holdTime = info.GetInt32(SERIALIZATION_HOLD_TIME);
            }
            else if (serializationVersion != -1)
            {
                // Any other recorded version is refused rather than read with the wrong layout.
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Stores the helper's version record, the version key and the four values; these keys must
        /// stay the ones the serialization constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_DEFAULT_VOLUME, m_defaultVolume);
            info.AddValue(SERIALIZATION_VOLUME_STEP_CHANGE, m_volumeStepChange);
            info.AddValue(SERIALIZATION_REPEAT_TIME, m_repeatTime);
            info.AddValue(SERIALIZATION_HOLD_TIME, m_holdTime);
        }
    }
}
