/* 
* File: Headset.cs
*
* Abstract: Responsible for serializing and deserializing the superset of all the headset
* configurations into and from the PPS portal.
*
*/

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Media;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using TorteMex.PPS.Core;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.Plugin.TGW2.Core;
using TorteMex.PPS.Utility;
using TorteMex.PPS.CPA.Contracts;
using TGW2.Headset;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.TGW2.Headset
{
    /// <summary>
    /// This type allows for the relative ordering of data throughout serialization.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(SimpleConverter))]
    public class Headset : AbstractWaveformFeature, ITGW2Headset
    {
        #region Constants

        /// <summary>
        /// Separator used by ConvertToReportableString on both sides of the "+" that joins stream
        /// names in report text.
        /// </summary>
        private const string SPACE = " ";

        private const string HEADSET_AUDIO_STREAMS = "HeadsetAudioStreams";

        private const int NUMBER_TEAM_RADIO_TALK_GROUPS = 6;

        private const string PRIORITY_VOICE = "Priority Voice";

        private const string DATA = "Data";

        private const string TALK_ = "Talk ";

        private const string DATA_VOICE = "Data/Voice";

        /// <summary>
        /// Name of the property on the "Data/Voice" feature whose string value lists, one character
        /// per slot, the talk groups that ConvertFromTDMA turns into available streams.
        /// </summary>
        private const string TDMA_FRAME = "TDMAFrame";

        /// <summary>
        /// Name of the "Data/Voice" property that adds the priority voice stream to the available
        /// set when its value equals TRUE_DISPLAY_VALUE.
        /// </summary>
        private const string RX_PRIORITY_VOICE = "RxPriorityVoice";

        private const string ALL = "All";

        private const string NONE = "None";

        /// <summary>
        /// Compared exactly against the RxPriorityVoice property value, so any other text,
        /// including a different case, counts as not enabled.
        /// </summary>
        private const string TRUE_DISPLAY_VALUE = "Enabled";

        private const string FALSE_DISPLAY_VALUE = "Disabled";
        #region XMLReadWrite
        /// <summary>
        /// Each stream setting is written as one element with this tag, told apart by its "name"
        /// attribute.
        /// </summary>
        private const string XML_HEADSET_AUDIO = "headset-audio";
        private const string XML_NAME_ATTR = "name";
        /// <summary>
        /// Attribute name used instead of "streams" when a stream set equals NONE, so empty
        /// selections are written under a different key.
        /// </summary>
        private const string XML_SETTING_ATTR = "setting";
        private const string XML_STREAMS_ATTR = "streams";
        private const string XML_PRIMARY_RIGHT_ATTR = "primary-right";
        private const string XML_PRIMARY_LEFT_ATTR = "primary-left";
        private const string XML_AUX_RIGHT_ATTR = "auxiliary-right";
        private const string XML_AUX_LEFT_ATTR = "auxiliary-left";
        private const string XML_ENABLE_ATTR = "enable";
        #endregion
        #region ISerializable
        
        /// <summary>
        /// Type name passed to SerializationHelper.IsVersionSupported when the explicit version key
        /// is missing or differs.
        /// </summary>
        private const string TYPE_NAME = "HeadsetAudioStreams";
        /// <summary>
        /// Key under which GetObjectData stores SERIALIZATION_VERSION; its absence marks data from
        /// before the version was written.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "HeadsetAudioStreamsSerializationVersion";
        /// <summary>
        /// The four stream keys hold the flag sets as ints and are read under the same names for
        /// versions 1 and 2.
        /// </summary>
        private const string SERIALIZATION_PRIMARY_RIGHT_STREAMS = "PrimaryRightStreams";
        private const string SERIALIZATION_PRIMARY_LEFT_STREAMS = "PrimaryLeftStreams";
        private const string SERIALIZATION_AUXILIARY_RIGHT_STREAMS = "AuxiliaryRightStreams";
        private const string SERIALIZATION_AUXILIARY_LEFT_STREAMS = "AuxiliaryLeftStreams";

        /// <summary>
        /// Version written by GetObjectData and the first version the deserializing constructor
        /// checks for.
        /// </summary>
        private const int SERIALIZATION_VERSION = 2;
        #endregion

        #endregion Constants

        #region Static members

        /// <summary>
        /// Maps each stream flag to its text form for XML and reports: talk groups to the digits
        /// "1" to "6", priority voice to "B", the ALL combination to "123456B" and NONE to "none".
        /// The table is filled once, in the static constructor, into the inherited s_values.
        /// </summary>
        public class HeadsetAudioStreamConverter : EnumConverter<HeadsetAudioStreamEnum>
        {           

            static HeadsetAudioStreamConverter() 
            {
                                                            // Talk groups
                s_values.Add(HeadsetAudioStreamEnum.TALK_GROUP1, "1");
                s_values.Add(HeadsetAudioStreamEnum.TALK_GROUP2, "2");
                s_values.Add(HeadsetAudioStreamEnum.TALK_GROUP3, "3");
                s_values.Add(HeadsetAudioStreamEnum.TALK_GROUP4, "4");
                s_values.Add(HeadsetAudioStreamEnum.TALK_GROUP5, "5");
                s_values.Add(HeadsetAudioStreamEnum.TALK_GROUP6, "6");

                s_values.Add(HeadsetAudioStreamEnum.PRIORITY_VOICE, "B");

                // Multiple talk groups
                s_values.Add(HeadsetAudioStreamEnum.ALL, "123456B");

                // No talk group
                s_values.Add(HeadsetAudioStreamEnum.NONE, "none");
            }

            
            /// <summary>
            /// Empty on purpose: calling any static member forces the static constructor above to
            /// run, which fills the value table before it is used.
            /// </summary>
            public static void Initialize()
            {                
                // do nothing other than have a static contructor.
            }

            /// <summary>
            /// Looks up text among the mapped values, so only strings registered in the table
            /// match; ConvertFromTDMA uses this to skip characters that have no mapped stream.
            /// </summary>
            public static bool ContainsValue(string value)
            {
                return s_values.ContainsValue(value);
            }            
        }

        /// <summary>
        /// Runs once before the first use of Headset, making sure the converter table is filled
        /// before any conversion to or from text.
        /// </summary>
        static Headset()
        {
            HeadsetAudioStreamConverter.Initialize();
        }
        
        #endregion

        #region Members        
                
        /// <summary>
        /// Both primary channels default to talk groups 1 and 2 plus priority voice; the auxiliary
        /// channels start at the enum's zero value.
        /// </summary>
        protected HeadsetAudioStreamEnum m_primaryRightStreams = HeadsetAudioStreamEnum.TALK_GROUP1 | HeadsetAudioStreamEnum.TALK_GROUP2 | HeadsetAudioStreamEnum.PRIORITY_VOICE;
        protected HeadsetAudioStreamEnum m_primaryLeftStreams = HeadsetAudioStreamEnum.TALK_GROUP1 | HeadsetAudioStreamEnum.TALK_GROUP2 | HeadsetAudioStreamEnum.PRIORITY_VOICE;

        protected HeadsetAudioStreamEnum m_auxRightStreams;
        protected HeadsetAudioStreamEnum m_auxLeftStreams;

        /// <summary>
        /// Stays -1 when the deserialized data holds no version key, which selects the keyless
        /// branch of the deserializing constructor.
        /// </summary>
        private int serializationVersion = -1;
        
        #endregion Members

        #region Constructors

        /// <summary>
        /// A new instance runs ExecuteRules at once, as the copy constructor and deserialization
        /// completion also do.
        /// </summary>
        public Headset() 
        {
            ExecuteRules();
        }

        /// <summary>
        /// Copies all four stream sets from the other instance after the base copy, then runs
        /// ExecuteRules again on the copy.
        /// </summary>
        public Headset(Headset other)
            : base(other)
        {
            m_primaryRightStreams = other.m_primaryRightStreams;
            m_primaryLeftStreams = other.m_primaryLeftStreams;
            m_auxRightStreams = other.m_auxRightStreams;
            m_auxLeftStreams = other.m_auxLeftStreams;
            ExecuteRules();
        }

        /// <summary>
        /// Produces an independent copy through the copy constructor, so the stream flags of the
        /// clone can change without affecting this instance.
        /// </summary>
        public override object Clone()
        {
            return new Headset(this);
        }
        #endregion Constructors

        #region Serialization

        #region ISerializable

        /// <remarks>
        /// Hook for custom deserialization logic for this applet feature.
        /// </remarks>
        protected Headset(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Attempt to read the serialization version.  If this fails then the saved information was
            // generated from an applet version prior to the version-identifier being introduced (currently
            // version 1.0.x.x) which can safely be assumed to have a serialization version of 1.
            try
            {
                // Throws SerializationException when the key is absent; the catch only traces it,
                // leaving serializationVersion at -1.
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }

            // Version 2 data is recognised either by its own key or by SerializationHelper for
            // TYPE_NAME; both branches read the same four int keys and cast them back to flag
            // sets.
            if (serializationVersion == SERIALIZATION_VERSION ||
                SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_primaryRightStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_PRIMARY_RIGHT_STREAMS);
                m_primaryLeftStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_PRIMARY_LEFT_STREAMS);

                m_auxRightStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_AUXILIARY_RIGHT_STREAMS);
                m_auxLeftStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_AUXILIARY_LEFT_STREAMS);
            }
            else if (serializationVersion == 1 ||
                SerializationHelper.IsVersionSupported(info, TYPE_NAME, 1))
            {
                m_primaryRightStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_PRIMARY_RIGHT_STREAMS);
                m_primaryLeftStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_PRIMARY_LEFT_STREAMS);

                m_auxRightStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_AUXILIARY_RIGHT_STREAMS);
                m_auxLeftStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_AUXILIARY_LEFT_STREAMS);
            }
            else if (serializationVersion == -1)
            {
                // Data without the version holds the version 1 keys when it holds any; data without
                // them keeps the defaults instead of failing to load.
                try
                {
                    m_primaryRightStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_PRIMARY_RIGHT_STREAMS);
                    m_primaryLeftStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_PRIMARY_LEFT_STREAMS);

                    m_auxRightStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_AUXILIARY_RIGHT_STREAMS);
                    m_auxLeftStreams = (HeadsetAudioStreamEnum)info.GetInt32(SERIALIZATION_AUXILIARY_LEFT_STREAMS);
                }
                catch (SerializationException e)
                {
                    Trace.WriteLine(e.Message);
                }
            }
            else
            {
                // Any explicit version other than 1, 2 or missing cannot be loaded and aborts
                // deserialization of this object.
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <remarks>
        /// Hook for custom deserialization logic for this applet feature.  This method is called post object deserialization.
        /// This method is called without any inherent implicit ordering for multiple objects in the
        /// hiearchy.  As is characteristic of general deserialization, inter-object dependencies
        /// should not exist within this routine (reference is only guarenteed to be valid for the
        /// enclosing object, not its containter or subordinates).
        /// </remarks>
        #endregion
        protected override void OnObjectDeserializationComplete()
        {
            // The base completion runs first, then ExecuteRules, which the deserializing
            // constructor itself never calls.
            base.OnObjectDeserializationComplete();            
            ExecuteRules();
        }

        /// <remarks>
        /// Hook for custom serialization logic for this applet feature.  This method is called primarily
        /// during a portal save but is also employed during undo/redo and any other persistence operations.
        /// </remarks>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is stored first; the version key is then always written, so a later
            // load takes the version 2 branch.
            base.GetObjectData(info, context);

            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_PRIMARY_RIGHT_STREAMS, (int)m_primaryRightStreams);
            info.AddValue(SERIALIZATION_PRIMARY_LEFT_STREAMS, (int)m_primaryLeftStreams);
            info.AddValue(SERIALIZATION_AUXILIARY_RIGHT_STREAMS, (int)m_auxRightStreams);
            info.AddValue(SERIALIZATION_AUXILIARY_LEFT_STREAMS, (int)m_auxLeftStreams);
        }

        #endregion  Serialization

        #region Presentation
        /// <summary>
        /// Shown in the grid as a checkbox list of flags; values are kept only where the Data/Voice
        /// TDMA settings make those streams available.
        /// </summary>
        [PropertyViewer(typeof(PropertyCheckboxLook))]
        [DisplayOrder(20)]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyEditorAttribute("checkbox")]
        public HeadsetAudioStreamEnum PrimaryRightStreams
        {
            get { return m_primaryRightStreams; }
            // The focus test decides the path: with focus the value is filtered against
            // ConvertFromTDMA and the user may be warned; without focus the incoming value is
            // ignored and replaced by all available streams.
            set
            {
                // if user made change to property
                bool userMade = PlatformServices.ApplicationWindow.ContainsFocus;
                if (userMade)
                {
                    HeadsetAudioStreamEnum audioStreamsRight = ConvertFromTDMA();
                    // Bitwise AND keeps only the chosen streams that the TDMA frame offers; for
                    // example, choosing groups 1, 2 and 3 while the frame offers 1 and 2 leaves 1
                    // and 2.
                    HeadsetAudioStreamEnum validRightStreams = value & audioStreamsRight;

                    // When the filtered set differs from the stored one it is stored and reported
                    // without any warning, even if some chosen bits were dropped.
                    if (m_primaryRightStreams != validRightStreams)
                    {
                        m_primaryRightStreams = validRightStreams;
                        OnPropertyValueChanged();
                        return;
                    }

                    // Check for bad intersection
                    HeadsetAudioStreamEnum invalidRightStreams = validRightStreams ^ value;
                    if (invalidRightStreams != 0)
                    {
                        // Choosing ALL is reported as the word "All" rather than as the list of
                        // unavailable groups.
                        string invalidRightStreamsString = (value == HeadsetAudioStreamEnum.ALL) ? ALL : ConvertToReportableString(invalidRightStreams);
                        string invalidRightStreamsMessage = string.Format(HeadsetResource.InvalidTalkGroup, invalidRightStreamsString);
                        SystemSounds.Exclamation.Play();
                        PlatformServices.UserNotificationService.AddNotification(this, invalidRightStreamsMessage, UserNotificationMessageType.Warning);
                        return;
                    }
                }
                // the setter is called from some other code running on a non-UI thread or
                // due to reading the default parameter values in the package file.
                // In either case don't pop up a notification.
                else
                {
                    // The value being set is discarded here: the property becomes exactly the set
                    // of streams the TDMA frame currently offers.
                    m_primaryRightStreams = ConvertFromTDMA();
                }
            }
        }

        /// <summary>
        /// Behaves like PrimaryRightStreams, filtering and warning in the same way but on the left
        /// primary channel.
        /// </summary>
        [DisplayOrder(30)]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyEditorAttribute("checkbox")]
        [PropertyViewer(typeof(PropertyCheckboxLook))]
        public HeadsetAudioStreamEnum PrimaryLeftStreams
        {
            get { return m_primaryLeftStreams; }
            // Same steps as the right setter: with focus, filter by AND with the available
            // streams, store and notify if changed, otherwise warn about the XOR remainder.
            set
            {
                // if user made change to property
                bool userMade = PlatformServices.ApplicationWindow.ContainsFocus;
                if (userMade)
                {
                    HeadsetAudioStreamEnum audioStreamsLeft = ConvertFromTDMA();
                    HeadsetAudioStreamEnum validLeftStreams = value & audioStreamsLeft;

                    if (m_primaryLeftStreams != validLeftStreams)
                    {
                        m_primaryLeftStreams = validLeftStreams;
                        OnPropertyValueChanged();
                        return;
                    }

                    // Check for bad intersection
                    HeadsetAudioStreamEnum invalidLeftStreams = validLeftStreams ^ value;
                    if (invalidLeftStreams != 0)
                    {
                        string invalieLeftStreamsString = (value == HeadsetAudioStreamEnum.ALL) ? ALL : ConvertToReportableString(invalidLeftStreams);
                        string invalidLeftStreamsMessage = string.Format(HeadsetResource.InvalidTalkGroup, invalieLeftStreamsString);
                        SystemSounds.Exclamation.Play();
                        PlatformServices.UserNotificationService.AddNotification(this, invalidLeftStreamsMessage, UserNotificationMessageType.Warning);
                        return;
                    }
                }
                // the setter is called from some other code running on a non-UI thread or
                // due to reading the default parameter values in the package file.
                // In either case don't pop up a notification.
                else
                {
                    // Without focus the left channel, like the right, is reset to every stream the
                    // TDMA frame offers.
                    m_primaryLeftStreams = ConvertFromTDMA();
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid; unlike the primary channels, the setter stores the value
        /// as given, with no check against the TDMA frame.
        /// </summary>
        [Browsable(false)]
        public HeadsetAudioStreamEnum AuxiliaryRightStreams
        {
            get { return m_auxRightStreams; }
            set { m_auxRightStreams = value; }
        }

        [Browsable(false)]
        public HeadsetAudioStreamEnum AuxiliaryLeftStreams
        {
            get { return m_auxLeftStreams; }
            set { m_auxLeftStreams = value; }
        }
        #endregion Presentation

        #region IPortalPlugin members
        /// <summary>
        /// This method is used to serialize the data in this object as xml data
        /// </summary>
        /// <param name="parentNode">node to add the data to as child nodes</param>
        public override void ToXml(XmlNode parentNode) 
        {
            // New elements must be created from the parent's owning document before they can be
            // appended to the parent.
            XmlDocument doc = parentNode.OwnerDocument;
            XmlElement headset_audio_right = doc.CreateElement(XML_HEADSET_AUDIO);
            XmlAttribute attrib = doc.CreateAttribute(XML_NAME_ATTR);
            attrib.Value = XML_PRIMARY_RIGHT_ATTR;
            headset_audio_right.Attributes.Append(attrib);
            string typeVal = XML_STREAMS_ATTR;
            string attribVal = string.Empty;
            // A NONE selection is written under the "setting" attribute, any other under
            // "streams"; the value in both cases comes from ConvertToString.
            if (this.m_primaryRightStreams == HeadsetAudioStreamEnum.NONE)
            {
                typeVal = XML_SETTING_ATTR;
            }
            attribVal = ConvertToString(m_primaryRightStreams);
            XmlAttribute primaryRightStreams = doc.CreateAttribute(typeVal);
            primaryRightStreams.Value = attribVal;
            headset_audio_right.Attributes.Append(primaryRightStreams);
            // Elements are appended in the order primary-right, primary-left, auxiliary-right,
            // auxiliary-left, giving for example <headset-audio name="primary-right"
            // streams="12B"/>.
            parentNode.AppendChild(headset_audio_right);

            XmlElement headset_audio_left = doc.CreateElement(XML_HEADSET_AUDIO);
            XmlAttribute attribLeft = doc.CreateAttribute(XML_NAME_ATTR);
            attribLeft.Value = XML_PRIMARY_LEFT_ATTR;
            headset_audio_left.Attributes.Append(attribLeft);
            // typeVal and attribVal are reset before reuse so the left element does not inherit
            // the right element's attribute choice.
            typeVal = XML_STREAMS_ATTR;
            attribVal = string.Empty;
            if (this.m_primaryLeftStreams == HeadsetAudioStreamEnum.NONE)
            {
                typeVal = XML_SETTING_ATTR;
            }
            attribVal = ConvertToString(m_primaryLeftStreams);
            XmlAttribute primaryLeftStreams = doc.CreateAttribute(typeVal);
            primaryLeftStreams.Value = attribVal;
            headset_audio_left.Attributes.Append(primaryLeftStreams);
            parentNode.AppendChild(headset_audio_left);         

            XmlElement headset_audio_auxright = doc.CreateElement(XML_HEADSET_AUDIO);
            XmlAttribute attribAuxRight = doc.CreateAttribute(XML_NAME_ATTR);
            attribAuxRight.Value = XML_AUX_RIGHT_ATTR;
            headset_audio_auxright.Attributes.Append(attribAuxRight);
            // The auxiliary elements choose between "streams" and "setting" with the same NONE
            // test as the primary ones, written inline.
            XmlAttribute auxRightStreams = doc.CreateAttribute(
                (m_auxRightStreams != HeadsetAudioStreamEnum.NONE) ? XML_STREAMS_ATTR : XML_SETTING_ATTR);
            auxRightStreams.Value = ConvertToString(m_auxRightStreams);
            headset_audio_auxright.Attributes.Append(auxRightStreams);
            parentNode.AppendChild(headset_audio_auxright);

            XmlElement headset_audio_auxleft = doc.CreateElement(XML_HEADSET_AUDIO);
            XmlAttribute attribAuxLeft = doc.CreateAttribute(XML_NAME_ATTR);
            attribAuxLeft.Value = XML_AUX_LEFT_ATTR;
            headset_audio_auxleft.Attributes.Append(attribAuxLeft);
            XmlAttribute auxLeftStreams = doc.CreateAttribute(
                (m_auxLeftStreams != HeadsetAudioStreamEnum.NONE) ? XML_STREAMS_ATTR : XML_SETTING_ATTR);
            auxLeftStreams.Value = ConvertToString(m_auxLeftStreams);
            headset_audio_auxleft.Attributes.Append(auxLeftStreams);
            parentNode.AppendChild(headset_audio_auxleft);       
        }

        public override List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            // Builds report rows as caption-value pairs: an empty pair, the headset group caption
            // with no value, then one row each for the right and left primary channels.
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            string groupCaption = HeadsetResource.Headset_Report;

            pairs.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
            pairs.Add(new KeyValuePair<string, string>(groupCaption, string.Empty));

            string nameStreamRight = HeadsetResource.Headset_PrimaryRightStreams_Name;
            string valueStreamRight = string.Empty;
            // NONE and ALL are reported with their resource words; any other combination is
            // spelled out by ConvertToReportableString.
            if (m_primaryRightStreams == HeadsetAudioStreamEnum.NONE)
            {
                valueStreamRight = HeadsetResource.NONE;
            }
            else if (m_primaryRightStreams == HeadsetAudioStreamEnum.ALL)
            {
                valueStreamRight = HeadsetResource.ALL;
            }
            else
            {
                valueStreamRight = ConvertToReportableString(m_primaryRightStreams);
            }
            pairs.Add(new KeyValuePair<string, string>(nameStreamRight, valueStreamRight));

            string nameStreamLeft = HeadsetResource.Headset_PrimaryLeftStreams_Name;            
            // valueStreamRight is reused to hold the left channel's text; it is overwritten in
            // every branch, so no right-channel text carries over.
            if (m_primaryLeftStreams == HeadsetAudioStreamEnum.NONE)
            {
                valueStreamRight = HeadsetResource.NONE;
            }
            else if (m_primaryLeftStreams == HeadsetAudioStreamEnum.ALL)
            {
                valueStreamRight = HeadsetResource.ALL;
            }
            else
            {
                valueStreamRight = ConvertToReportableString(m_primaryLeftStreams);
            }
            pairs.Add(new KeyValuePair<string, string>(nameStreamLeft, valueStreamRight));            

            return pairs;
        }
        #endregion



        #region Private Methods
        /// <summary>
        /// This method will convert the TGW 2.0 talk groups and priority voice headset properties to a string value.
        /// </summary>
        /// <param name="streamEnum">TGW 2.0 talk groups and priority voice flags</param>
        /// <returns>ALL, None, or a list of audio streams in 1, 2, and/or N format</returns>
        public string ConvertToString(HeadsetAudioStreamEnum streamEnum)
        {
            // Returns the concatenated converter strings of each set flag, for example "12B" for
            // talk groups 1 and 2 plus priority voice when each of these is a single bit.
            StringBuilder retVal = new StringBuilder();
            // The zero value has no set bits, so the loop would give an empty string; its own
            // converter string is returned instead.
            if (streamEnum == 0)
            {
                retVal.Append(EnumConverter<HeadsetAudioStreamEnum>.ToString(streamEnum));
                return retVal.ToString();
            }            

            // The truncated base-2 logarithm of ALL is the index of its highest set bit; if ALL
            // were 127, log2 is about 6.99 and the loop checks bits 0 to 6.
            int streamLength = (int)Math.Log((double)HeadsetAudioStreamEnum.ALL, 2);
            for (int x = 0; x <= streamLength; x++)
            {                
                if (((int)streamEnum & (1 << x)) == (1 << x)) // 1->N bits are valid eflags
                {
                    retVal.Append(EnumConverter<HeadsetAudioStreamEnum>.ToString((HeadsetAudioStreamEnum)(1 << x)));
                }
            }
            return retVal.ToString();
        }

        /// <summary>
        /// Reverses ConvertToString one character at a time, ORing the flag for each character into
        /// the result; an empty string gives NONE.
        /// </summary>
        public HeadsetAudioStreamEnum ConvertFromString(string value)
        {
            HeadsetAudioStreamEnum retVal = HeadsetAudioStreamEnum.NONE;
            for (int i = 0; i < value.Length; i++)
            {
                retVal |= EnumConverter<HeadsetAudioStreamEnum>.FromString(value.Substring(i, 1));
            }
            return retVal;
        }

        /// <summary>
        /// Works out which streams the radio offers from the "Data/Voice" feature: each TDMA frame
        /// character that is a mapped value adds its flag, and priority voice is added when
        /// RxPriorityVoice is "Enabled". Without that feature the result is NONE.
        /// </summary>
        public HeadsetAudioStreamEnum ConvertFromTDMA()
        {
            HeadsetAudioStreamEnum retVal = HeadsetAudioStreamEnum.NONE;
            // The first feature whose friendly name is exactly "Data/Voice" is used; a match that
            // is not an IWaveformFeature is treated as missing.
            IWaveformFeature dataVoice = ExtendedWaveform.Features.FirstOrDefault(feature => feature.FriendlyName == DATA_VOICE) as IWaveformFeature;
            if (dataVoice != null)
            {
                string tdma = dataVoice.GetPropertyValue(TDMA_FRAME);
                // Repeated characters set the same flag again, so a frame of "1121" yields talk
                // groups 1 and 2, and characters with no mapped value are skipped.
                for (int i = 0; i < tdma.Length; i++)
                {
                    string tdmaSubStr = tdma.Substring(i, 1);
                    if (HeadsetAudioStreamConverter.ContainsValue(tdmaSubStr))
                    {
                        retVal |= EnumConverter<HeadsetAudioStreamEnum>.FromString(tdma.Substring(i, 1));
                    }
                }
                // add in PV bit (bit 64).
                if (dataVoice.GetPropertyValue(RX_PRIORITY_VOICE) == TRUE_DISPLAY_VALUE)
                {
                    retVal |= HeadsetAudioStreamEnum.PRIORITY_VOICE;
                }
            }            

            return retVal;
        }
        
        /// <summary>
        /// Builds text such as "&lt;talk group word&gt;1 + &lt;talk group word&gt;3 + &lt;priority
        /// voice word&gt;" from the flags for the report and the warning messages.
        /// </summary>
        public string ConvertToReportableString(HeadsetAudioStreamEnum streamEnum)
        {
            int streamLength = (int)Math.Log((double)HeadsetAudioStreamEnum.ALL, 2);
            var builder = new StringBuilder();
            int x;
            // The loop stops one bit short of ALL's highest bit, leaving x at that index; the bit
            // there is reported with the priority voice word instead of a talk group number.
            for (x = 0; x < streamLength; ++x)
            {
                if (((int)streamEnum & (1 << x)) == (1 << x)) // 1->N bits are valid eflags
                {
                    builder.Append(HeadsetResource.TALKGROUP);
                    builder.Append(EnumConverter<HeadsetAudioStreamEnum>.ToString((HeadsetAudioStreamEnum)(1 << x)));
                    builder.Append(SPACE + @"+" + SPACE);
                }
            }

            if (((int)streamEnum & (1 << x)) == (1 << x)) // 1->N bits are valid eflags
            {
                builder.Append(HeadsetResource.PriorityVoice);
            }

            // Every talk group entry ends with " + ", so when priority voice is not set the last
            // separator is trimmed; for groups 1 and 3 only, the text ends after the "3".
            if (builder.ToString().EndsWith(SPACE + @"+" + SPACE))
            {
                // Shortening the builder's Length removes the trailing three-character separator
                // in place without building a new string.
                builder.Length -= (SPACE + @"+" + SPACE).Length;
            }

            return builder.ToString();                      
        }


        #endregion Private Methods
    }
}
