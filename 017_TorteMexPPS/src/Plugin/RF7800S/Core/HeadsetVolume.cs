#region Headers

using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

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
    /// Headset Volume configuration
    /// </summary>
    [TypeConverter(typeof(SimpleConverter))]
    [Serializable]
    public class HeadsetVolume : Configuration<Headset>
    {
        #region Enums
        /// <summary>
        /// Stored in the binary stream as its integer value, so reordering these members would
        /// change the meaning of saved data.
        /// </summary>
        public enum BootVolumeEnum
        {
            LAST,
            DEFAULT
        }

        /// <summary>
        /// Custom converter that maps the enumeration
        /// to its XML equivalent string
        /// </summary>
        public class BootVolumeConverter : TorteMex.PPS.Core.EnumConverter<HeadsetVolume.BootVolumeEnum>
        {
         /// <summary>
         /// The static constructor fills the shared map from enum value to XML text: DEFAULT maps
         /// to "default" and LAST to "last".
         /// </summary>
         static BootVolumeConverter()
         {
            TorteMex.PPS.Core.EnumConverter<HeadsetVolume.BootVolumeEnum>.s_values.Add(BootVolumeEnum.DEFAULT,XML_DEFAULT_VOL_ATTR);
            TorteMex.PPS.Core.EnumConverter<HeadsetVolume.BootVolumeEnum>.s_values.Add(BootVolumeEnum.LAST,"last");
         }

         /// <summary>
         /// The body is empty on purpose; calling it forces the static constructor above to run
         /// first.
         /// </summary>
         public static void Initialize()
         {
         }
        }
    // end enum class
    #endregion

    	#region Data

        private const string XML_VOLUME_NODE = "vol";
        /// <summary>
        /// Used both as the attribute name and as the XML text for BootVolumeEnum.DEFAULT.
        /// </summary>
        private const string XML_DEFAULT_VOL_ATTR = "default";
        private const string XML_MAX_VOL_ATTR = "max";
        private const string XML_BOOT_ATTR = "boot";

        private const string TYPE_NAME = "HeadsetVolume";
        private const string SERIALIZATION_IDENTIFIER = "HeadsetVolumeSerializationVersion";
        private const string SERIALIZATION_DEFAULT_VOLUME = "DefaultVolume";
        private const string SERIALIZATION_ALLOW_VOLUME_CHANGES = "AllowVolumeChanges";
        private const string SERIALIZATION_FIXED_AUDIO_LEVEL = "FixedAudioLevel";
        private const string SERIALIZATION_POWER_ON_VOLUME = "PowerOnVolume";
        private const int SERIALIZATION_VERSION = 3;

        /// <summary>
        /// Sets the default volume for headsets compatible with the MPU front panel
        /// or Operator 5.2.  (Default/Max volume)
        /// (Range 0 to 127,  default set to 115, subject to change)
        /// NOTE: Max volume is controlled by the SDU, not in this configuration
        /// </summary>
        protected int m_defaultVolume = 115;

        /// <summary>
        /// Forces a fixed audio level on a custom headset
        /// Inverse of DefaultVolume
        /// </summary>
        protected bool m_fixedAudioLevel = false;

        /// <summary>
        /// Power on audio level enum.
        /// Determines levels volume will be set to upon power cycling.
        /// If the value is LAST, the audio will be set to the last level and if
        /// DEFAULT, it will be set to the value of DefaultVolume
        /// </summary>
        protected BootVolumeEnum m_powerOnVolume;

        // variable used to determine the version, if any, of the object when it is deserialized
        // this provides a means to do version control
        private int serializationVersion = -1;

        #endregion Data

        /// <summary>
        /// Makes sure the converter's map is filled before any HeadsetVolume is used.
        /// </summary>
        static HeadsetVolume()
        {
           BootVolumeConverter.Initialize();
        }
    	
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="HeadsetVolume"/> class.
        /// </summary>
        /// <param name="parent">The parent object of the configuration.</param>
        public HeadsetVolume(Headset parent)
            : base (parent)
        {
            // ExecuteRules runs after the base constructor so that the rules see the field
            // defaults.
            ExecuteRules();
        }

        /// <summary>
        /// Infrastructure.
        /// Initializes a new instance of the <see cref="HeadsetVolume"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="other">The other TorteMex.PPS.Plugin.RF7800S.Core.Headset.HeadsetVolume.</param>
        public HeadsetVolume(Headset parent, HeadsetVolume other)
            : base(parent, other)
        {
            m_defaultVolume = other.m_defaultVolume;
            m_fixedAudioLevel = other.m_fixedAudioLevel;
            m_powerOnVolume = other.m_powerOnVolume;

            // Rules are re-run after the copied values are in place.
            ExecuteRules();
        }
    	
        #endregion Construction

        #region Accessors / Mutators

        /// <summary>
        /// Metadata
        /// </summary>
        [DisplayOrder(10)]
        [IntegerPropertyValidator(1, 127)]
        [PropertyEditor("IntegerPropertyEditor")]
        [PropertyViewer(typeof(IntegerPropertyViewer))]
        public int DefaultVolume
    	{
    		get { return m_defaultVolume; }
    		set 
            {
                // Validation runs only when the value changes, so assigning the current value
                // never throws.
                if(m_defaultVolume != value)
                {
                    // The validator runs before the assignment, so the field is left unchanged if
                    // it rejects the value.
                    PropertyValidator.Validate(this, SERIALIZATION_DEFAULT_VOLUME, value);
                    m_defaultVolume = value;
                }
    		}
    	}

        [DisplayOrder(20)]	
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool FixedAudioLevel
        {
            get { return m_fixedAudioLevel; }
            set 
            {
                // The change event fires only on an actual change. Unlike DefaultVolume, this
                // setter performs no validation.
                if(m_fixedAudioLevel != value)
                {
                    m_fixedAudioLevel = value; 
                    OnPropertyValueChanged();
                }
            }
        }

        [DisplayOrder(30)]
        [TypeConverter(typeof(EnumTypeConverter))]
        public BootVolumeEnum PowerOnVolume
        {
            get { return m_powerOnVolume; }
            // This setter neither validates nor raises a change event.
            set { m_powerOnVolume = value; }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Seeds the object with its persisted data.
        /// Serialization does not fight for public interfaces; it grabs them however possible, so go together with readonly/private flags if possible.
        /// Provides infrastructure for serialization
        /// </summary>
        /// <param name="info">Persisted data container</param>
        /// <param name="context">The context for streaming the object</param>
        protected HeadsetVolume(SerializationInfo info, StreamingContext context) : base(info, context)
        {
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
                m_defaultVolume = info.GetInt32(SERIALIZATION_DEFAULT_VOLUME);
                m_fixedAudioLevel = info.GetBoolean(SERIALIZATION_FIXED_AUDIO_LEVEL);
                // The enum is stored as an int; the cast accepts any integer, including one
                // outside the defined members.
                m_powerOnVolume = (BootVolumeEnum)info.GetInt32(SERIALIZATION_POWER_ON_VOLUME);
            }
            // Serialization ver 2 had no power on volume
            else if (serializationVersion == 2)
            {
                // Version 2 streams have no power-on volume, so m_powerOnVolume stays at its
                // default, LAST.
                m_defaultVolume = info.GetInt32(SERIALIZATION_DEFAULT_VOLUME);
                m_fixedAudioLevel = info.GetBoolean(SERIALIZATION_FIXED_AUDIO_LEVEL);
            }
            // Serialization ver 1 is inverse of version 2's FixedAudioLevel
            else if (serializationVersion == 1)
            {
                m_defaultVolume = info.GetInt32( SERIALIZATION_DEFAULT_VOLUME );
                // Version 1 stored AllowVolumeChanges, which is the inverse of FixedAudioLevel, so
                // the value is negated: a stored true becomes false.
                m_fixedAudioLevel = !info.GetBoolean( SERIALIZATION_ALLOW_VOLUME_CHANGES );
            }
            // Serialization ver 0 is no longer supported.
            else if (serializationVersion == -1)
            {
                // Unversioned streams keep the field defaults: volume 115, fixed level off,
                // power-on LAST.
                return;
            }
            else
            {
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
            base.OnObjectDeserializationComplete();
            // Rules run after the base completion step so that they see the restored values.
            ExecuteRules();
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
            // Unlike the microphone, this type writes its version key before registering the
            // supported version; the relative order has no effect on reading.
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_DEFAULT_VOLUME, m_defaultVolume);
            info.AddValue(SERIALIZATION_FIXED_AUDIO_LEVEL, m_fixedAudioLevel);
            // Written as an int to match the GetInt32 read in the deserialization constructor.
            info.AddValue(SERIALIZATION_POWER_ON_VOLUME, (int)m_powerOnVolume);
        }
        #endregion Serialization
    }
}
