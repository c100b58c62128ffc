/*
 * Holds the headset settings of an RF7800S station and owns three child configurations (volume,
 * microphone and advanced settings), each created with this headset as its parent and registered
 * as a sub-configuration. ToXml and FromXml move the settings to and from flat XML elements under
 * a caller-supplied node. The child configurations write and read their own elements, and the VOX
 * hysteresis values of the advanced child are handled here. Binary persistence uses ISerializable
 * with a version key. After deserialization, missing children are rebuilt, re-registered and rules
 * re-run, and a notification may be raised for older data. HeadsetDeviceEditor opens a modal
 * selection dialog for the device property.
 */
#region Headers

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

using System.Drawing.Design;

using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Utility;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.Validation;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.Plugin.Core;
using System.Linq;
#endregion Headers

namespace TorteMex.PPS.Plugin.RF7800S.Core
{

    /// <summary>
    /// Headset Configuration
    /// </summary>
    [TypeConverter(typeof(SimpleConverter))]
    [Serializable]
    public class Headset : Configuration<AbstractRF7800SStation>
    {
    	#region Data

        /// <summary>
        /// Element and attribute names that ToXml writes and FromXml looks up; each boolean setting
        /// is an element carrying an enable attribute.
        /// </summary>
        private const string XML_ALC_NODE = "alc";
        private const string XML_ENABLE_ATTR = "enable";
        private const string XML_SIDETONE_NODE = "sidetone";
        private const string XML_HEADSET_POWER_ON_NODE = "headset-power-on";
        private const string XML_VOX_NODE = "vox-hysteresis";
        private const string XML_ON_ATTR = "on";
        private const string XML_OFF_ATTR = "off";

        /// <summary>
        /// TYPE_NAME is the key checked by SerializationHelper.IsVersionSupported; the
        /// SERIALIZATION_ names are keys in SerializationInfo.
        /// </summary>
        private const string TYPE_NAME = "Headset";
        private const string SERIALIZATION_IDENTIFIER = "HeadsetSerializationVersion";
        private const string SERIALIZATION_HEADSET = "HeadsetDevice";
        private const string SERIALIZATION_ALC = "AutomaticLevelControl";
        private const string SERIALIZATION_SIDETONE = "Sidetone";
        private const string SERIALIZATION_VOLUME = "VolumeSection";
        private const string SERIALIZATION_MICROPHONE = "MicrophoneSection";
        private const string SERIALIZATION_HEADSET_POWER_ON = "HeadsetPowerOn";
        private const string SERIALIZATION_ADVANCED = "AdvancedSection";
        /// <summary>
        /// Written by GetObjectData; the deserialization constructor accepts versions 1 through 5,
        /// and -1 when the key is absent.
        /// </summary>
        private const int SERIALIZATION_VERSION = 5;

        /// <summary>
        /// Typed as object and stored and serialized as is; ToXml and FromXml do not touch it.
        /// </summary>
        protected object m_headsetDevice;                   // RF-7800H-MP, RF-7800V-TP, RF-7800V-HH

        protected bool m_alc = true;                        // 0 to 1. Default = 1
        protected bool m_sidetone = true;                   // 0 to 1. Default = 1
        /// <summary>
        /// Child configurations are created in the constructors or restored by deserialization; the
        /// deserialization constructor can leave them null, and OnObjectDeserializationComplete
        /// replaces any null with a default instance.
        /// </summary>
        protected HeadsetVolume m_volume;
        protected HeadsetMicrophone m_microphone;
        protected bool m_headsetPowerOn = true;             // 0 to 1. Default = 1
        protected HeadsetAdvanced m_advancedSettings;

        // variable used to determine the version, if any, of the object when it is deserialized
        // this provides a means to do version control
        private int serializationVersion = -1;

        #endregion Data
    	
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="Headset"/> class.
        /// </summary>
        /// <param name="parent">The parent object of the configuration.</param>
        public Headset(AbstractRF7800SStation parent)
            : base (parent)
        {
            // Order matters: the children must exist before AddSubConfigurations registers them,
            // and rules run last so they see fully built children.
            Initialize();
            AddSubConfigurations();
            ExecuteRules();
        }

        /// <summary>
        /// Infrastructure.
        /// Initializes a new instance of the <see cref="Headset"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="other">The other TorteMex.PPS.Plugin.RF7800S.Core.Headset.</param>
        public Headset(AbstractRF7800SStation parent, Headset other)
            : base(parent, other)
        {
            // Each child is rebuilt through its own copy constructor with this headset as parent,
            // so the copy does not share child objects with other.
            m_advancedSettings = new HeadsetAdvanced(this, other.m_advancedSettings);
            m_volume = new HeadsetVolume(this, other.m_volume);
            m_microphone = new HeadsetMicrophone(this, other.m_microphone);
            m_headsetPowerOn = other.m_headsetPowerOn;

            // Plain field assignment, so the copy refers to the same device object as other.
            m_headsetDevice = other.m_headsetDevice;
            m_alc = other.m_alc;
            m_sidetone = other.m_sidetone;
            // Initialize is not called here because the children were already copied from other
            // above.
            AddSubConfigurations();
            ExecuteRules();
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="Headset"/> class.
        /// 
        /// </summary>
        private void Initialize()
        {
            // Assign default objects instead of defining them in the declarations
            // to ensure object consistency
            m_advancedSettings = new HeadsetAdvanced(this);
            m_volume = new HeadsetVolume(this);
            m_microphone = new HeadsetMicrophone(this);
        }

        /// <summary>
        /// Called from both constructors and from OnObjectDeserializationComplete; the three fields
        /// must be non-null by then.
        /// </summary>
        private void AddSubConfigurations()
        {
            AddSubConfiguration(m_volume);
            AddSubConfiguration(m_microphone);
            AddSubConfiguration(m_advancedSettings);
        }

        #endregion Construction
    	
        #region Accessors / Mutators

        // Document model, defaults to editing
        [DisplayOrder(10)]
        [Reportable(DisplayMode.NotEditable)]
        [Editor(typeof(HeadsetDeviceEditor), typeof(UITypeEditor))]
        [Browsable(false)]
        public object HeadsetDevice
        {
            // Hidden from the property grid by Browsable(false), though it carries the modal
            // HeadsetDeviceEditor.
            get { return m_headsetDevice; }
            set { m_headsetDevice = value; }
        }

        // Metadata
        [DisplayOrder(20)]	
    	[TypeConverter(typeof(BooleanTypeConverter))]
        public bool ALC
    	{
    		get { return  m_alc; }
    		set { m_alc = value; }
    	}

        // Metadata
        [DisplayOrder(30)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool Sidetone
        {
            get { return m_sidetone; }
            set { m_sidetone = value; }
        }

        /// <summary>
        /// Child sections are get-only; they are replaced only by the constructors and the
        /// deserialization paths.
        /// </summary>
        [DisplayOrder(100)]
        [Reportable(DisplayMode.NotEditable)]
    	public HeadsetVolume Volume
        {
            get { return m_volume; }
        }

        [DisplayOrder(110)]
        [Reportable(DisplayMode.NotEditable)]
        public HeadsetMicrophone Microphone
        {
            get { return m_microphone; }
        }

        /// <summary>
        /// Persisted only from serialization version 5; older data keeps the initial true.
        /// </summary>
        [DisplayOrder(140)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool HeadsetPowerOn
        {
            get { return m_headsetPowerOn; }
            set { m_headsetPowerOn = value; }
        }

        // Metadata
        [DisplayOrder(150)]
        [Reportable(DisplayMode.NotEditable)]
        public HeadsetAdvanced Advanced
        {
            get { return m_advancedSettings; }
        }

        #endregion Accessors / Mutators

    	#region Methods

        /// <summary>
        /// Child elements are appended in this order: advanced, vol (via m_volume), alc, mic (via
        /// m_microphone), sidetone, headset-power-on, then vox-hysteresis.
        /// </summary>
        public override void ToXml(XmlNode parentNode)
        {
            XmlDocument document = parentNode.OwnerDocument;

            m_advancedSettings.ToXml(parentNode);
            m_volume.ToXml(parentNode);
            
            XmlElement alcNode = document.CreateElement(XML_ALC_NODE);
            XmlAttribute enableAttribute = document.CreateAttribute(XML_ENABLE_ATTR);
            // The boolean becomes the enable attribute text through BooleanTranslator, and FromXml
            // reverses it with TrueFalseToBoolean.
            enableAttribute.Value = TorteMex.PPS.Utility.BooleanTranslator.BooleanToTrueFalse(m_alc);
            alcNode.Attributes.Append(enableAttribute);
            parentNode.AppendChild(alcNode);
            
            m_microphone.ToXml(parentNode);

            XmlElement sidetoneNode = document.CreateElement(XML_SIDETONE_NODE);
            XmlAttribute sidetoneEnableAttribute = document.CreateAttribute(XML_ENABLE_ATTR);
            sidetoneEnableAttribute.Value = TorteMex.PPS.Utility.BooleanTranslator.BooleanToTrueFalse(m_sidetone);
            sidetoneNode.Attributes.Append(sidetoneEnableAttribute);
            parentNode.AppendChild(sidetoneNode);

            XmlElement headsetPowerOn = document.CreateElement(XML_HEADSET_POWER_ON_NODE);
            XmlAttribute headsetPowerOnAttribute = document.CreateAttribute(XML_ENABLE_ATTR);
            headsetPowerOnAttribute.Value = TorteMex.PPS.Utility.BooleanTranslator.BooleanToTrueFalse(m_headsetPowerOn);
            headsetPowerOn.Attributes.Append(headsetPowerOnAttribute);
            parentNode.AppendChild(headsetPowerOn);

            // The vox-hysteresis element is built here from the advanced child's VOXOn and VOXOff,
            // written as decimal integer text.
            XmlElement voxHysteresisNode = document.CreateElement(XML_VOX_NODE);

            XmlAttribute onAttribute = document.CreateAttribute(XML_ON_ATTR);
            onAttribute.Value = m_advancedSettings.VOXOn.ToString();
            voxHysteresisNode.Attributes.Append(onAttribute);

            XmlAttribute offAttribute = document.CreateAttribute(XML_OFF_ATTR);
            offAttribute.Value = m_advancedSettings.VOXOff.ToString();
            voxHysteresisNode.Attributes.Append(offAttribute);

            parentNode.AppendChild(voxHysteresisNode);
        }

        /// <summary>
        /// Reads, in order, the advanced child, alc, the microphone child, sidetone and
        /// vox-hysteresis. A missing element or attribute leaves that value as it was and clears
        /// status, but reading still carries on through the rest.
        /// </summary>
        public bool FromXml(XmlNode parentNode)
        {
            bool status = true;

            // status is ANDed with each result, so one false, for example from the advanced child,
            // keeps the final result false even if every later step succeeds.
            status &= m_advancedSettings.FromXml(parentNode);

            XmlNode alcNode = parentNode.SelectSingleNode(XML_ALC_NODE);
            if (alcNode != null && alcNode.Attributes[XML_ENABLE_ATTR] != null)
            {
                m_alc = TorteMex.PPS.Utility.BooleanTranslator.TrueFalseToBoolean(alcNode.Attributes[XML_ENABLE_ATTR].Value);
            }
            else
            {
                status = false;
            }

            status &= m_microphone.FromXml(parentNode);

            XmlNode sidetoneNode = parentNode.SelectSingleNode(XML_SIDETONE_NODE);
            if (sidetoneNode != null && sidetoneNode.Attributes[XML_ENABLE_ATTR] != null)
            {
                m_sidetone = TorteMex.PPS.Utility.BooleanTranslator.TrueFalseToBoolean(sidetoneNode.Attributes[XML_ENABLE_ATTR].Value);
            }
            else
            {
                status = false;
            }

            XmlNode voxHysNode = parentNode.SelectSingleNode(XML_VOX_NODE);
            if (voxHysNode != null
                    && voxHysNode.Attributes[XML_ON_ATTR] != null
                    && voxHysNode.Attributes[XML_OFF_ATTR] != null)
            {
                // Convert.ToInt32 throws FormatException on non-numeric text and OverflowException
                // outside the Int32 range; both attributes were checked for presence first.
                m_advancedSettings.VOXOn = Convert.ToInt32(voxHysNode.Attributes[XML_ON_ATTR].Value);
                m_advancedSettings.VOXOff = Convert.ToInt32(voxHysNode.Attributes[XML_OFF_ATTR].Value);
            }
            else
            {
                status = false;
            }

            // Rules run after all values are loaded, even when status is false.
            ExecuteRules();
			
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
        protected Headset(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // When the version key is absent, GetInt32 throws SerializationException; it is traced
            // and serializationVersion stays -1.
            try
            {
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
                m_headsetDevice = info.GetValue(SERIALIZATION_HEADSET, typeof(object));
                m_alc = info.GetBoolean(SERIALIZATION_ALC);
                m_sidetone = info.GetBoolean(SERIALIZATION_SIDETONE);
                m_volume = (HeadsetVolume)info.GetValue(SERIALIZATION_VOLUME, typeof(object));
                m_microphone = (HeadsetMicrophone)info.GetValue(SERIALIZATION_MICROPHONE, typeof(object));
                m_headsetPowerOn = info.GetBoolean(SERIALIZATION_HEADSET_POWER_ON);
                m_advancedSettings = (HeadsetAdvanced)info.GetValue(SERIALIZATION_ADVANCED, typeof(object));
            }
            else if(serializationVersion == 4 ||
                SerializationHelper.IsVersionSupported(info, TYPE_NAME, 4))
            {
                m_headsetDevice = info.GetValue(SERIALIZATION_HEADSET, typeof(object));
                m_alc = info.GetBoolean(SERIALIZATION_ALC);
                m_sidetone = info.GetBoolean(SERIALIZATION_SIDETONE);
                m_volume = (HeadsetVolume)info.GetValue(SERIALIZATION_VOLUME, typeof(object));
                m_microphone = (HeadsetMicrophone)info.GetValue(SERIALIZATION_MICROPHONE, typeof(object));
                m_advancedSettings = (HeadsetAdvanced)info.GetValue(SERIALIZATION_ADVANCED, typeof(object));
            }
            else if(serializationVersion == 3 ||
                SerializationHelper.IsVersionSupported(info, TYPE_NAME, 3))
            {
                m_headsetDevice = info.GetValue(SERIALIZATION_HEADSET, typeof(object));
                m_alc = info.GetBoolean(SERIALIZATION_ALC);
                m_sidetone = info.GetBoolean(SERIALIZATION_SIDETONE);
                m_volume = (HeadsetVolume)info.GetValue(SERIALIZATION_VOLUME, typeof(object));
                m_microphone = (HeadsetMicrophone)info.GetValue(SERIALIZATION_MICROPHONE, typeof(object));
                m_advancedSettings = (HeadsetAdvanced)info.GetValue(SERIALIZATION_ADVANCED, typeof(object));
            }
            else if(serializationVersion == 2)
            {
                // Versions 1 and 2 read the children with their concrete types instead of object;
                // the fields read are the same as in version 3.
                m_headsetDevice = info.GetValue(SERIALIZATION_HEADSET, typeof(object));
                m_alc = info.GetBoolean(SERIALIZATION_ALC);
                m_sidetone = info.GetBoolean(SERIALIZATION_SIDETONE);
                m_volume = (HeadsetVolume)info.GetValue(SERIALIZATION_VOLUME, typeof(HeadsetVolume));
                m_microphone = (HeadsetMicrophone)info.GetValue(SERIALIZATION_MICROPHONE, typeof(HeadsetMicrophone));
                m_advancedSettings = (HeadsetAdvanced)info.GetValue(SERIALIZATION_ADVANCED, typeof(HeadsetAdvanced));
            }
            else if(serializationVersion == 1)
            {
                m_headsetDevice = info.GetValue(SERIALIZATION_HEADSET, typeof(object));
                m_alc = info.GetBoolean(SERIALIZATION_ALC);
                m_sidetone = info.GetBoolean(SERIALIZATION_SIDETONE);
                m_volume = (HeadsetVolume)info.GetValue(SERIALIZATION_VOLUME, typeof(HeadsetVolume));
                m_microphone = (HeadsetMicrophone)info.GetValue(SERIALIZATION_MICROPHONE, typeof(HeadsetMicrophone));
                m_advancedSettings = (HeadsetAdvanced)info.GetValue(SERIALIZATION_ADVANCED, typeof(HeadsetAdvanced));
            }
            // Serialization ver 0 is no longer supported.
            else if (serializationVersion == -1)
            {
                // No version key: fields keep their initializers and the children stay null until
                // OnObjectDeserializationComplete fills them.
                return;
            }
            else
            {
                // Any other number, such as 0 or 6, is rejected.
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Overrides old <see cref="TorteMex.PPS.Utility.ISafeObjectDeserialization.OnObjectDeserializationComplete"/> method.
        /// At this point in the deserialization process the object is fully constructed and all persisted data is seeded.
        /// Post-serialization activities (such as rule installation or event subscription) can occur; do not use .
        /// OnDeserializationComplete since this will get called every time any object in the hierarchy gets deserialized.
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            // Defend against null subconfigurations, this can happen when configurations
            // from older serialization versions are loaded where the subconfiguration
            // didn't exist.
            if (m_advancedSettings == null)
            {
                // Defaults are rebuilt with this headset as parent, the same way Initialize does
                // it.
                m_advancedSettings = new HeadsetAdvanced(this);
            }
            if (m_volume == null)
            {
                m_volume = new HeadsetVolume(this);
            }
            if (m_microphone == null)
            {
                m_microphone = new HeadsetMicrophone(this);
            }

            // Children are registered only after the null repair. Rules run only when a parent is
            // set, because the deserialized object may not be attached yet.
            AddSubConfigurations();
            base.OnObjectDeserializationComplete();
            if (Parent != null)
            {
                ExecuteRules();
            }
        }

        /// <summary>
        /// Method uses as OnDeserializationComplete of the configuration object
        /// </summary>
        public override void OnDeserializationComplete()
        {
            // serializationVersion below 4 includes -1, so data without a version key also raises
            // the notice on a non-template station.
            base.OnDeserializationComplete();

            // Upon import, if the serialization version is less than 4 show the notification.  (version 4 Has the feature, no notifications needed)
            if(!Parent.IsTemplate && serializationVersion < 4)
            {
                // Form the notification message, checking the waveforms for the deprecated features.
                StringBuilder notificationMessage = new StringBuilder();

                notificationMessage.Append(CoreResource.ResourceManager.GetString("DeprecatedHeadsetAudioUsbProperties"));

                // Collects the names of the station's containing networks whose preset is an
                // ITGW2Waveform.
                String[] usbWaveformNames = (from network in Parent.ContainingNetworks
                                             where network.Preset is ITGW2Waveform
                                             select network.Name).ToArray<String>();

                // Example: networks named "A" and "B" give "A,B", so the review sentence ends with
                // "A,B."; with no match the join is empty and only the first message is used.
                String combinedNetNames = String.Join(",", usbWaveformNames);

                if(combinedNetNames.Length > 0)
                {
                    notificationMessage.Append(CoreResource.ResourceManager.GetString("ReviewHeadsetAudioUsbProperties"));
                    notificationMessage.Append(combinedNetNames);
                    notificationMessage.Append(".");
                }

                // Add the notification
                Parent.PlatformServices.UserNotificationService.AddNotification(Parent, notificationMessage.ToString(), UserNotificationMessageType.Information);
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

            // persist this level's changes
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            // Values passed with declared type object are stored with their runtime type, and the
            // constructor reads versions 3 to 5 back as object and casts them.
            info.AddValue(SERIALIZATION_HEADSET, m_headsetDevice, typeof(object));
            info.AddValue(SERIALIZATION_ALC, m_alc);
            info.AddValue(SERIALIZATION_SIDETONE, m_sidetone);
            info.AddValue(SERIALIZATION_VOLUME, m_volume, typeof(object));
            info.AddValue(SERIALIZATION_MICROPHONE, m_microphone, typeof(object));
            info.AddValue(SERIALIZATION_HEADSET_POWER_ON, m_headsetPowerOn);
            info.AddValue(SERIALIZATION_ADVANCED, m_advancedSettings, typeof(object));
        }

        #endregion Serialization
    }

    /// <summary>
    /// Special editor for the Headset device property
    /// </summary>
    public class HeadsetDeviceEditor : UITypeEditor
    {
        #region UITypeEditor Implementation
        /// <summary>
        /// Modal style makes the property grid show a button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // ShowDialog blocks until the form closes; no result from the form is read afterwards.
            SelectHeadsetForm form = new SelectHeadsetForm();
            form.ShowDialog();
            
            // UITypeEditor.EditValue returns value unchanged, so the property keeps the object it
            // already held.
            return base.EditValue(context, provider, value);
        }
        #endregion
    }
}
