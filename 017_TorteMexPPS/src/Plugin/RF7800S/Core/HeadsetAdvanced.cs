/*
 * Holds a headset's advanced settings: volume limits, volume step, repeat and hold times and two
 * VOX values, plus two child configurations for covert parameters and non-covert attenuation,
 * which every constructor path registers as sub-configurations. The property setters validate
 * through attributes and keep minimum volume at or below maximum by moving the other bound and
 * notifying the user, then rerun the parent's volume rules. ToXml writes two params elements and
 * FromXml reads them back, choosing the target child by the covert attribute. Binary serialization
 * stores versioned fields, and OnObjectDeserializationComplete fills in any child the stored data
 * lacked.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Runtime.Serialization;

using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.Validation;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
	/// <summary>
	/// Advanced settings for the Headset.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(SimpleConverter))]
	public class HeadsetAdvanced : Configuration<Headset>
	{
        /// <summary>
        /// Element and attribute names shared by ToXml, FromXml and ImportVolumeSettings, so
        /// renaming one changes the XML format on both the write and the read side.
        /// </summary>
        const string XML_PARAMS_NODE = "params";
		const string XML_COVERT_ATTR = "covert";      
        const string XML_VOLUME_NODE = "vol";
        const string XML_MIN_ATTR = "min";
        const string XML_MAX_ATTR = "max";
	    const string XML_VOLUME_CHANGE_ATTR = "stepsize";
        const string XML_REPEAT_TIME_ATTR = "repeat_time";
        const string XML_HOLD_TIME_ATTR = "held_time";
        const string XML_BOOT_ATTR = "boot";
        const string XML_DEFAULT_ATTR = "default";
        const string XML_THRESHOLD_NODE = "vox-threshold";
        const string XML_LEVEL_ATTR = "level";
        /// <summary>
        /// Written verbatim as the level attribute of the vox-threshold element in ToXml.
        /// </summary>
        const string VOX_THRESHOLD_LEVEL = "50";

		/// <summary>
		/// TYPE_NAME keys the supported-version entry handled by SerializationHelper and also
		/// prefixes the version key below.
		/// </summary>
		const string TYPE_NAME = "HeadsetAdvanced";
        /// <summary>
        /// SerializationInfo keys; GetObjectData and the deserialization constructor must use
        /// identical names, because GetInt32 and GetValue throw SerializationException for a name
        /// that is not present.
        /// </summary>
        const string SERIALIZATION_VOX_ON = "VOXOnHysteresis";
        const string SERIALIZATION_VOX_OFF = "VOXOffHysteresis";
        const string SERIALIZATION_MIN_VOLUME = "MinimumVolume";
        const string SERIALIZATION_MAX_VOLUME = "MaximumVolume";
        const string SERIALIZATION_VOLUME_STEP_CHANGE = "VolumeStepChange";
		const string SERIALIZATION_REPEAT_TIME = "RepeatTime";
		const string SERIALIZATION_HOLD_TIME = "HoldTime";
		const string SERIALIZATION_COVERT_PARAMS = "CovertParams";
		const string SERIALIZATION_NON_COVERT_ATTENUATION = "NonCovertAttenuation";
		const string SERIALIZATION_IDENTIFIER = TYPE_NAME + "SerializationVersion";
		/// <summary>
		/// Version stamped by GetObjectData; the deserialization constructor has branches for 3, 2
		/// and 1 and for the -1 sentinel.
		/// </summary>
		const int SERIALIZATION_VERSION = 3;

        //Version 3
		protected ParamsAttenuation m_nonCovertAttenuation;
		/// <summary>
		/// Child configurations owned by this instance; each constructor creates or copies them and
		/// then passes them to AddSubConfigurations.
		/// </summary>
		protected AdvancedParams m_covertParams;

        //Version 2
        protected int m_minVolume = 1;
        /// <summary>
        /// Starting values lie inside the validator ranges declared on the matching properties:
        /// 1..127 for the volume values and 1..5000 for the repeat and hold times.
        /// </summary>
        protected int m_maxVolume = 127;
        protected int m_volumeStepChange = 16;
        protected int m_repeatTime = 300;
        protected int m_holdTime = 800;
        protected int m_voxOn = 50;
        protected int m_voxOff = 50;
		private int m_voxThreshold = 50;
		/// <summary>
		/// Keeps -1 when the stored data has no version key, which the deserialization constructor
		/// treats as a no-op.
		/// </summary>
		private int serializationVersion = -1;


		#region Constructors
        /// <summary>
        /// Initializes an instance of the Headset configuration from the parent.
        /// </summary>
        /// <param name="parent">The parent Configurations.</param>
        public HeadsetAdvanced(Headset parent)
            : base(parent)
        {
            // Initialize must run first because AddSubConfigurations registers the child objects
            // it creates.
            Initialize();
			AddSubConfigurations();
        }

        /// <summary>
        /// Initializes an instance of the Headset configuration from another Configuration.
        /// </summary>
        /// <param name="parent">Parent</param>
        /// <param name="other">Source Configuration</param>
        public HeadsetAdvanced(Headset parent, HeadsetAdvanced other)
            : base(parent, other)
        {
            // Simple assignments first
            m_minVolume = other.m_minVolume;
            m_maxVolume = other.m_maxVolume;
            m_volumeStepChange = other.m_volumeStepChange;
            m_repeatTime = other.m_repeatTime;
            m_holdTime = other.m_holdTime;
            m_voxOn = other.m_voxOn;
            m_voxOff = other.m_voxOff;

            // Then copy construct any child components
            m_covertParams = new AdvancedParams(this, other.m_covertParams);
            m_nonCovertAttenuation = new ParamsAttenuation(this, other.m_nonCovertAttenuation);

			// Registers the freshly copied children, just as the parent-only constructor does
			// after Initialize.
			AddSubConfigurations();
        }

        /// <summary>
        /// Creates both children with their starting attenuation and covert default volume;
        /// OnObjectDeserializationComplete repeats the same values for a child missing from stored
        /// data, so the two places should change together.
        /// </summary>
        private void Initialize()
		{
            m_covertParams = new AdvancedParams(this);
            m_covertParams.Attenuation.RxAudio = 2;	// These are the PPS defaults for covert params as of 2005-01-19
            m_covertParams.Attenuation.Indication = 16;
            m_covertParams.Attenuation.Sidetone = 3;
            m_covertParams.Attenuation.Beeps = 16;
            m_covertParams.Volume.DefaultVolume = 50;

            m_nonCovertAttenuation = new ParamsAttenuation(this);
            m_nonCovertAttenuation.RxAudio = 0;			// These are the factory defaults as of 2005-01-19
            m_nonCovertAttenuation.Indication = 0;
            m_nonCovertAttenuation.Sidetone = 1;
            m_nonCovertAttenuation.Beeps = 6;
		}

        /// <summary>
        /// Registers non-covert attenuation first, then covert params; used by both public
        /// constructors and after deserialization.
        /// </summary>
        private void AddSubConfigurations()
        {
            AddSubConfiguration(m_nonCovertAttenuation);
            AddSubConfiguration(m_covertParams);
        }
		#endregion

		#region Read/Write Properties
        /// <summary>
        /// Gets or sets the minimum volume available for the headset of the intercom.
        /// </summary> 
        [IntegerPropertyValidator(1, 127), 
        PropertyViewer(typeof(IntegerPropertyViewer)), 
        PropertyEditor("IntegerPropertyEditor"),
        DisplayOrder(10)]
        public int MinVolume
        {
            get { return m_minVolume; }
            set
            {
                // Assigning the current value is a no-op: no validation, no cross-adjustment and
                // no rule execution.
                if ( m_minVolume != value )
                {
					// Validation is invoked with the new value before the field is assigned.
					PropertyValidator.Validate(this, "MinVolume", value);
					m_minVolume = value;
                    // Keeps min <= max by raising max. Example: min 1, max 40, MinVolume = 60 sets
                    // max to 60 through the MaxVolume setter, whose own check (60 < 60) is false,
                    // so there is no recursion; the user is then told the new maximum, 60.
                    if ( m_minVolume > m_maxVolume )
                    {
                        MaxVolume = m_minVolume;
                        Parent.Parent.PlatformServices.UserNotificationService.AddNotification(Parent.Parent, string.Format(ResourceManager.GetString("MaxVolumeChanged"), m_maxVolume), UserNotificationMessageType.Information);
                    }
                    // Runs after every effective change; when max was also adjusted, the MaxVolume
                    // setter has already run the rules once, so they run twice.
                    Parent.Volume.ExecuteRules();
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum volume available for the headset of the intercom.
        /// </summary> 
        [IntegerPropertyValidator(1, 127), 
        PropertyViewer(typeof(IntegerPropertyViewer)), 
        PropertyEditor("IntegerPropertyEditor"),
        DisplayOrder(20)]
        public int MaxVolume
        {
            get { return m_maxVolume; }
            set
            {
                if ( m_maxVolume != value )
                {
					PropertyValidator.Validate(this, "MaxVolume", value);
					m_maxVolume = value;
                    // Mirror of MinVolume. Example: min 20, MaxVolume = 10 lowers min to 10
                    // through the MinVolume setter, whose check (10 > 10) is false, and the
                    // notification reports 10.
                    if ( m_maxVolume < m_minVolume )
                    {
                        MinVolume = m_maxVolume;
                        Parent.Parent.PlatformServices.UserNotificationService.AddNotification(Parent.Parent, string.Format(ResourceManager.GetString("MinVolumeChanged"), m_minVolume), UserNotificationMessageType.Information);
                    }
                    Parent.Volume.ExecuteRules();
                }
            }
        }

        /// <summary>
        /// Gets or sets the change in volume per press of the volume up or volume down button.
        /// </summary> 
        [IntegerPropertyValidator(1, 127),
        PropertyViewer(typeof(IntegerPropertyViewer)), 
        PropertyEditor("IntegerPropertyEditor"),
        DisplayOrder(30)]
        public int VolumeStepChange
        {
            get { return m_volumeStepChange; }
            set
            {
                if ( m_volumeStepChange != value )
                {
					// The constant's text is "VolumeStepChange", the property name, so validation
					// looks up this property just as the other setters do with literal names.
					PropertyValidator.Validate(this, SERIALIZATION_VOLUME_STEP_CHANGE, value);
					m_volumeStepChange = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Repeat Time.
        /// </summary>
        [IntegerPropertyValidator(1,5000), 
        PropertyViewer(typeof(IntegerPropertyViewer)), 
        PropertyEditor("IntegerPropertyEditor"),
        DisplayOrder(40)]
        public int RepeatTime
        {
            get { return m_repeatTime; }
            set
            {
                if ( m_repeatTime != value )
                {
                    // RepeatTime and HoldTime only validate and store; no other setting or rule
                    // depends on them here.
                    PropertyValidator.Validate(this, SERIALIZATION_REPEAT_TIME, value);
					m_repeatTime = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Hold Time.
        /// </summary>
        [IntegerPropertyValidator(1,5000), 
        PropertyViewer(typeof(IntegerPropertyViewer)), 
        PropertyEditor("IntegerPropertyEditor"),
        DisplayOrder(50)]
        public int HoldTime
        {
            get { return m_holdTime; }
            set
            {
                if ( m_holdTime != value )
                {
                    PropertyValidator.Validate(this, SERIALIZATION_HOLD_TIME, value);
					m_holdTime = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the VOX On.
        /// </summary>
        [IntegerPropertyValidator(1,100), 
        PropertyViewer(typeof(IntegerPropertyViewer)), 
        PropertyEditor("IntegerPropertyEditor"),
        DisplayOrder(60)]
        public int VOXOn
        {
            get { return m_voxOn; }
            set
            {
                if ( m_voxOn != value )
                {
                    // VOXOn and VOXOff are validated independently; no ordering between them is
                    // enforced.
                    PropertyValidator.Validate(this, "VOXOn", value);
					m_voxOn = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the VOX off.
        /// </summary>
        [IntegerPropertyValidator(1,100), 
        PropertyViewer(typeof(IntegerPropertyViewer)), 
        PropertyEditor("IntegerPropertyEditor"),
        DisplayOrder(70)]
        public int VOXOff
        {
            get { return m_voxOff; }
            set
            {
                if ( m_voxOff != value )
                {
                    PropertyValidator.Validate(this, "VOXOff", value);
					m_voxOff = value;
                }
            }
		}
		/// <summary>
		/// Read-only; these children are replaced only by constructors and deserialization.
		/// </summary>
		[Reportable(DisplayMode.Test)]
		[DisplayOrder(75)]
		public ParamsAttenuation NonCovertAttenuation
		{
			get{ return m_nonCovertAttenuation; }
		}
        [Reportable(DisplayMode.Test)]
        [DisplayOrder(80)]
		public AdvancedParams CovertParams
		{
			get{ return m_covertParams; }
		}
		#endregion

		/// <summary>
		/// Writes two params elements into parentNode: the covert one first, filled by the covert
		/// child, then the non-covert one holding a vol element, the attenuation child's output and
		/// a vox-threshold element. The vol element's default and boot values come from
		/// Parent.Volume, not from fields of this class.
		/// </summary>
		public override void ToXml(XmlNode parentNode)
		{
			XmlDocument doc = parentNode.OwnerDocument;

			// Create the covert parameters
			XmlElement paramsElement = doc.CreateElement(XML_PARAMS_NODE);
			XmlAttribute attrCovert = doc.CreateAttribute(XML_COVERT_ATTR);
			// BooleanTranslator produces the text that FromXml reads back with TrueFalseToBoolean
			// to route each params element.
			attrCovert.Value = BooleanTranslator.BooleanToTrueFalse(true);
			paramsElement.Attributes.Append(attrCovert);
			m_covertParams.ToXml(paramsElement);
			parentNode.AppendChild(paramsElement);

			// Now create the non-covert parameters
			XmlElement nonCovertParamsElement = doc.CreateElement(XML_PARAMS_NODE);
			XmlAttribute attrNonCovert = doc.CreateAttribute(XML_COVERT_ATTR);
			attrNonCovert.Value = BooleanTranslator.BooleanToTrueFalse(false);
			nonCovertParamsElement.Attributes.Append(attrNonCovert);

			// Volume settings
			XmlElement volElement = doc.CreateElement(XML_VOLUME_NODE);
            XmlAttribute attrMin = doc.CreateAttribute(XML_MIN_ATTR);
            attrMin.Value = m_minVolume.ToString();
            volElement.Attributes.Append(attrMin);
            XmlAttribute attrMax = doc.CreateAttribute(XML_MAX_ATTR);
            attrMax.Value = m_maxVolume.ToString();
            volElement.Attributes.Append(attrMax);
            XmlAttribute attrDefaultVol = doc.CreateAttribute(XML_DEFAULT_ATTR);
            attrDefaultVol.Value = Parent.Volume.DefaultVolume.ToString();
            volElement.Attributes.Append(attrDefaultVol);

            // When Parent.Volume.FixedAudioLevel is true, stepsize is written as "0" whatever
            // m_volumeStepChange holds; ImportVolumeSettings maps any step outside 1..127 back to
            // fixed volume.
            XmlAttribute attrStepChange = doc.CreateAttribute(XML_VOLUME_CHANGE_ATTR);
            // Use step change of 0 to indicate fixed volume
            attrStepChange.Value = (Parent.Volume.FixedAudioLevel == true) ? "0" : m_volumeStepChange.ToString();
            volElement.Attributes.Append(attrStepChange);
            XmlAttribute attrRepeat = doc.CreateAttribute(XML_REPEAT_TIME_ATTR);
            attrRepeat.Value = m_repeatTime.ToString();
            volElement.Attributes.Append(attrRepeat);
            XmlAttribute attrHold = doc.CreateAttribute(XML_HOLD_TIME_ATTR);
            attrHold.Value = m_holdTime.ToString();
            volElement.Attributes.Append(attrHold);
            // Boot is the one vol attribute that ImportVolumeSettings treats as optional.
            XmlAttribute attrBoot = parentNode.OwnerDocument.CreateAttribute(XML_BOOT_ATTR);
            attrBoot.Value = EnumConverter<HeadsetVolume.BootVolumeEnum>.ToString(Parent.Volume.PowerOnVolume);
            volElement.Attributes.Append(attrBoot);
            // The vol element is appended before the attenuation child writes its output, so vol
            // comes first inside the non-covert params element.
            nonCovertParamsElement.AppendChild(volElement);

            // Attenuation settings
			m_nonCovertAttenuation.ToXml(nonCovertParamsElement);

            // VOX Threshold
            XmlElement voxElement = doc.CreateElement(XML_THRESHOLD_NODE);
            XmlAttribute voxAttr = doc.CreateAttribute(XML_LEVEL_ATTR);
            // The level is always the constant text, not taken from any field.
            voxAttr.Value = VOX_THRESHOLD_LEVEL;
            voxElement.Attributes.Append(voxAttr);
            nonCovertParamsElement.AppendChild(voxElement);

			// Append the non-covert settings
			parentNode.AppendChild(nonCovertParamsElement);
		}

		/// <summary>
		/// Sets this instance of the Headset settings using the XML input.
		/// </summary>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		public bool FromXml(XmlNode parentNode)
		{
			// ret is ANDed with each child's FromXml result, so any false makes the whole result
			// false; volume import never affects it.
			bool ret = true;
			// Need to grab params tags and run through them one at a time
			XmlNodeList paramsList = parentNode.SelectNodes(XML_PARAMS_NODE);
			foreach(XmlNode paramNode in paramsList)
			{
				// Params elements without a covert attribute are skipped entirely.
				if(paramNode.Attributes[XML_COVERT_ATTR] != null)
				{
					// True routes the element to the covert child and any other value to the
					// volume import plus non-covert attenuation; several elements of the same kind
					// are each applied in document order.
					if(BooleanTranslator.TrueFalseToBoolean(paramNode.Attributes[XML_COVERT_ATTR].Value) == true)
					{
						ret &= m_covertParams.FromXml(paramNode);
					}
					else
					{
						// Extract volume info with non-covert attenutation info
						ImportVolumeSettings(paramNode);
						ret &= m_nonCovertAttenuation.FromXml(paramNode);
					}
				}
			}

            // Fallback for input with no params children: a vol element directly under parentNode
            // is imported, and the result stays true.
            if (paramsList.Count == 0)
            {
                // Could not find params element, see of this is an old onefile release 0.9
                ImportVolumeSettings(parentNode);
            }
			return ret;
		}

        /// <summary>
        /// Pull volume settings from a node and apply to un-attenuated parameter set
        /// </summary>
        /// <param name="parentNode"></param>
        protected void ImportVolumeSettings(XmlNode parentNode)
        {
            // Extract volume info with non-covert attenutation info
            XmlNode volNode = parentNode.SelectSingleNode(XML_VOLUME_NODE);

            // If vol is missing or lacks any of its six required attributes, nothing is changed;
            // boot alone is optional.
            if(volNode != null)
            {
                if( volNode.Attributes[XML_MIN_ATTR] != null &&
                    volNode.Attributes[XML_MAX_ATTR] != null &&
                    volNode.Attributes[XML_DEFAULT_ATTR] != null &&
                    volNode.Attributes[XML_VOLUME_CHANGE_ATTR] != null &&
                    volNode.Attributes[XML_REPEAT_TIME_ATTR] != null &&
                    volNode.Attributes[XML_HOLD_TIME_ATTR] != null)
                {
                    // Fields are assigned directly, bypassing the property setters, so no
                    // validator runs, min and max are not reconciled and no notification is
                    // raised; Convert.ToInt32 throws FormatException on non-numeric text.
                    m_minVolume = Convert.ToInt32(volNode.Attributes[XML_MIN_ATTR].Value);
                    m_maxVolume = Convert.ToInt32(volNode.Attributes[XML_MAX_ATTR].Value);

                    Parent.Volume.DefaultVolume = Convert.ToInt32(volNode.Attributes[XML_DEFAULT_ATTR].Value);
                    int step = Convert.ToInt32(volNode.Attributes[XML_VOLUME_CHANGE_ATTR].Value);
                    // Example: stepsize "16" stores 16 and clears fixed level; "0" or "200" both
                    // store 0 and set fixed level, matching the "0" that ToXml writes for fixed
                    // volume.
                    if(step >= 1 && step <= 127)
                    {
                        m_volumeStepChange = step;
                        Parent.Volume.FixedAudioLevel = false;
                    }
                    else
                    {
                        // Use 0 to indicate fixed volume
                        m_volumeStepChange = 0;
                        Parent.Volume.FixedAudioLevel = true;
                    }
                    // Fixup the class after importing the new values
                    Parent.Volume.ExecuteRules();

                    // Repeat and hold times are read after the volume rules have run on the newly
                    // imported volume values.
                    m_repeatTime = Convert.ToInt32(volNode.Attributes[XML_REPEAT_TIME_ATTR].Value);
                    m_holdTime = Convert.ToInt32(volNode.Attributes[XML_HOLD_TIME_ATTR].Value);
                    // Power-on volume is kept unchanged when the boot attribute is absent.
                    if (volNode.Attributes[XML_BOOT_ATTR] != null)
                    {
                        Parent.Volume.PowerOnVolume = 
                            EnumConverter<HeadsetVolume.BootVolumeEnum>.FromString(volNode.Attributes[XML_BOOT_ATTR].Value);
                    }
                }
            }
        }



        #region ISerializable Members

        /// <summary>
        /// Initializes a new instance of the <see cref="HeadsetAdvanced"/> class.
        /// </summary>
        /// <param name="info">The SerializationInfo for the constructor.</param>
        /// <param name="context">The StreamingContext for the constructor.</param>
        protected HeadsetAdvanced(SerializationInfo info, StreamingContext context) : base(info, context)
        {
			// GetInt32 throws SerializationException when the key is absent; it is caught and
			// traced, leaving the -1 sentinel.
			try
			{
				serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
			}
			catch(SerializationException x1)
			{
				System.Diagnostics.Trace.WriteLine(x1.Message);
			}

            // The current-version branch is also taken when SerializationHelper reports version 3
            // as supported under TYPE_NAME, even if the plain version key did not match.
            if (serializationVersion == SERIALIZATION_VERSION ||
                SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_minVolume = info.GetInt32(SERIALIZATION_MIN_VOLUME);
                m_maxVolume = info.GetInt32(SERIALIZATION_MAX_VOLUME);
                m_volumeStepChange = info.GetInt32(SERIALIZATION_VOLUME_STEP_CHANGE);
                m_repeatTime = info.GetInt32(SERIALIZATION_REPEAT_TIME);
                m_holdTime = info.GetInt32(SERIALIZATION_HOLD_TIME);
                m_voxOn = info.GetInt32(SERIALIZATION_VOX_ON);
                m_voxOff = info.GetInt32(SERIALIZATION_VOX_OFF);
				m_covertParams = (AdvancedParams)info.GetValue(SERIALIZATION_COVERT_PARAMS, typeof(object));
				m_nonCovertAttenuation = (ParamsAttenuation)info.GetValue(SERIALIZATION_NON_COVERT_ATTENUATION, typeof(object));
            }
			else if(serializationVersion == 2)
			{
				// Version 2 stores the same fields as version 3, but its children are requested by
				// their concrete types.
				m_minVolume = info.GetInt32(SERIALIZATION_MIN_VOLUME);
				m_maxVolume = info.GetInt32(SERIALIZATION_MAX_VOLUME);
				m_volumeStepChange = info.GetInt32(SERIALIZATION_VOLUME_STEP_CHANGE);
				m_repeatTime = info.GetInt32(SERIALIZATION_REPEAT_TIME);
				m_holdTime = info.GetInt32(SERIALIZATION_HOLD_TIME);
				m_voxOn = info.GetInt32(SERIALIZATION_VOX_ON);
				m_voxOff = info.GetInt32(SERIALIZATION_VOX_OFF);
				m_covertParams = (AdvancedParams)info.GetValue(SERIALIZATION_COVERT_PARAMS, typeof(AdvancedParams));
				m_nonCovertAttenuation = (ParamsAttenuation)info.GetValue(SERIALIZATION_NON_COVERT_ATTENUATION, typeof(ParamsAttenuation));
			}
			else if(serializationVersion == 1)
			{
				// Version 1 has no non-covert attenuation, so that field stays null until
				// OnObjectDeserializationComplete builds the defaults.
				m_minVolume = info.GetInt32(SERIALIZATION_MIN_VOLUME);
				m_maxVolume = info.GetInt32(SERIALIZATION_MAX_VOLUME);
				m_volumeStepChange = info.GetInt32(SERIALIZATION_VOLUME_STEP_CHANGE);
				m_repeatTime = info.GetInt32(SERIALIZATION_REPEAT_TIME);
				m_holdTime = info.GetInt32(SERIALIZATION_HOLD_TIME);
				m_voxOn = info.GetInt32(SERIALIZATION_VOX_ON);
				m_voxOff = info.GetInt32(SERIALIZATION_VOX_OFF);
				m_covertParams = (AdvancedParams)info.GetValue(SERIALIZATION_COVERT_PARAMS, typeof(AdvancedParams));
			}
			else if(serializationVersion == -1)
			{
				// No Op for old day deserializations
			}
			else
			{
                // Any other value, such as 4, is rejected with an exception naming the runtime
                // type and the version.
                throw new UnsupportedObjectVersionException(this.GetType(), serializationVersion); 
			}
        }

        /// <summary>
        /// This member is called by the .NET framework during serialization.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> where the serialized data is stored.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that represents the source/destination of the stream.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data first, then the version markers, then this class's fields.
            base.GetObjectData(info, context);

            // Writes both markers the deserialization constructor checks: the plain version key
            // and the helper's supported-version entry.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);

            info.AddValue(SERIALIZATION_MIN_VOLUME, m_minVolume);
            info.AddValue(SERIALIZATION_MAX_VOLUME, m_maxVolume);
            info.AddValue(SERIALIZATION_VOLUME_STEP_CHANGE, m_volumeStepChange);
            info.AddValue(SERIALIZATION_REPEAT_TIME, m_repeatTime);
            info.AddValue(SERIALIZATION_HOLD_TIME, m_holdTime);
            info.AddValue(SERIALIZATION_VOX_ON, m_voxOn);
            info.AddValue(SERIALIZATION_VOX_OFF, m_voxOff);
			// Children are stored typed as object, matching the version-3 read, which requests
			// typeof(object).
			info.AddValue(SERIALIZATION_COVERT_PARAMS, m_covertParams, typeof(object));
			info.AddValue(SERIALIZATION_NON_COVERT_ATTENUATION, m_nonCovertAttenuation, typeof(object));
        }

        /// <summary>
        /// This member is called once deserialization has completed, and acts as the object constructor.
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            // Default setup for undeserialized object
            if (m_covertParams == null)
            {
                // A null covert child (for example from data with no version key) gets the same
                // values as Initialize.
                m_covertParams = new AdvancedParams(this);
                m_covertParams.Attenuation.RxAudio = 2;	// These are the PPS defaults for covert params as of 2005-01-19
                m_covertParams.Attenuation.Indication = 16;
                m_covertParams.Attenuation.Sidetone = 3;
                m_covertParams.Attenuation.Beeps = 16;
                m_covertParams.Volume.DefaultVolume = 50;
            }

            // Covers version-1 data and data with no version key, neither of which restores this
            // child.
            if (m_nonCovertAttenuation == null)
            {
                m_nonCovertAttenuation = new ParamsAttenuation(this);
                m_nonCovertAttenuation.RxAudio = 0;			// These are the factory defaults as of 2005-01-19
                m_nonCovertAttenuation.Indication = 0;
                m_nonCovertAttenuation.Sidetone = 1;
                m_nonCovertAttenuation.Beeps = 6;
            }

			// Children are registered before base completion runs, so base completion always sees
			// both children non-null.
			AddSubConfigurations();
			base.OnObjectDeserializationComplete();

			// Checked again after base completion; a null found here is replaced with a newly
			// built attenuation child.
			if(m_nonCovertAttenuation == null)
			{
				// If we're here it's because a bad file got deserialized so fix everything up
				m_nonCovertAttenuation = new ParamsAttenuation(this);
				m_nonCovertAttenuation.RxAudio = 0;			// These are the factory defaults as of 2005-01-19
				m_nonCovertAttenuation.Indication = 0;
				m_nonCovertAttenuation.Sidetone = 3;
				m_nonCovertAttenuation.Beeps = 6;
			}
        }

        #endregion
	}
}
