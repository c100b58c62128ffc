namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    using System;
    using System.Runtime.Serialization;
    using System.Windows.Forms;
    using TorteMex.PPS.Core.Contracts;
    using TorteMex.PPS.CPA.Contracts;
    using TorteMex.PPS.Plugin.Core;
    using TorteMex.PPS.Plugin.SPG;
    using TorteMex.PPS.Plugin.SPG.Validation;
    using TorteMex.PPS.Utility;
    using WarningDialogOptions = TorteMex.PPS.Plugin.Core.AbstractWaveformManagerConfigOption.WarningDialogOptions;

    /// <summary>
    /// <para>Name: AbstractRF7800SConfigurationOption</para>
    /// <para>Platform: .NET Framework 3.0 C#</para>
    /// <para>Purpose: An <c>IAbstractRF7800SConfigurationOption</c> is used to describe some 
    /// configuration aspect for a <c>IAbstractRF7800SStation</c>.  As such, 
    /// <c>AbstractRF7800SConfigurationOption</c>s will each be grouped within a 
    /// <c>AbstractRF7800SConfigurationOptionList</c>.  The grouping provides the necessary organization 
    /// so that we can display options in collapsible categories.
    /// </para>
    /// <para>A particular <c>IAbstractRF7800SStation</c> would inherit from 
    /// <c>AbstractRF7800SConfigurationOptionList</c> and implement a series of options as nested classes, 
    /// or each <c>IAbstractRF7800SStation</c> has directly implement the <c>ConfigOptionList</c> object.
    /// </para>
    /// </summary>
    [Serializable]
    public class AbstractRF7800SConfigurationOption : DefaultStationConfigurationOption, IAbstractRF7800SConfigOption
    {
        /// <summary>
        /// Type name.  
        /// </summary>
        private const string TYPE_NAME = "AbstractRF7800SStation";

        /// <summary>
        /// Serialization identifier.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER =
            "AbstractRF7800SConfigurationOptionSerializationVersion";

        /// <summary>
        /// Serialization key of the advanced headset flag.
        /// </summary>
        private const string SERIALIZATION_SHOW_ADVANCED_HEADSET =
            "ShowAdvancedHeadsetProperties";

        /// <summary>
        /// Serialization version.
        /// </summary>
        private const int SERIALIZATION_VERSION = 2;

        /// <summary>
        /// Serialization key of the role ID prefix.
        /// </summary>
        private const string SERIALIZATION_ROLE_ID_PREFIX =
            "RoleIDNamePrefix";

        /// <summary>
        /// This flags whether advanced headset properties are shown in the user interface
        /// or not.
        /// </summary>
        protected WarningDialogOptions m_showAdvancedHeadsetProperties = WarningDialogOptions.No;

        /// <summary>
        /// Role ID prefix.
        /// </summary>
        protected string m_roleIDPrefix;

        /// <summary>
        /// This is the string property validator attribute associated with the RoleID prefix property.
        /// </summary>
        protected readonly StringPropertyValidatorAttribute m_roleIDNamePrefixValidator =
            new StringPropertyValidatorAttribute(true, true, false, CharacterCasing.Normal, 1, 16);

        /// <summary>
        /// Serialization version.
        /// </summary>
        private int serializationVersion = -1;

        // -- Constructors -------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractRF7800SConfigurationOption"/> class.
        /// </summary>
        public AbstractRF7800SConfigurationOption()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractRF7800SConfigurationOption"/> class.
        /// </summary>
        /// <param name="other">An existing <see cref="AbstractRF7800SConfigurationOption"/> that's used to initialize
        /// another instance.</param>
        public AbstractRF7800SConfigurationOption(
            AbstractRF7800SConfigurationOption other)
            : base(other)
        {
            // The role ID validator is readonly and created per instance, so it is not copied;
            // every instance enforces the same 1 to 16 character rule.
            this.m_showAdvancedHeadsetProperties = other.m_showAdvancedHeadsetProperties;
            this.m_roleIDPrefix = other.m_roleIDPrefix;
        }

        // -- Public Functions ------------------

        /// <summary>
        /// This will clone object by calling the copy constructor.
        /// </summary>
        /// <returns>This returns a new instance of the implementing object.</returns>
        public override object Clone()
        {
            return new AbstractRF7800SConfigurationOption(this);
        }

        /// <summary>
        /// Show advanced headset options.
        /// </summary>
        public WarningDialogOptions ShowAdvancedHeadsetProperties
        {
            get
            {
                return this.m_showAdvancedHeadsetProperties;
            }

            set
            {
                // An unchanged value does nothing, which avoids re-running station rules and
                // refreshing the editor.
                if (this.m_showAdvancedHeadsetProperties != value)
                {
                    this.m_showAdvancedHeadsetProperties = value;

                    // Reapply plan station rules.
                    if ((this.Station != null) && (this.Station.PlatformServices != null) && (this.Station.PlatformServices.DataManager != null))
                    {
                        // Attempt to apply the rules to applicable plan stations.
                        foreach (IStation planStation in this.Station.PlatformServices.DataManager.PlanStations)
                        {
                            // Only stations whose runtime type exactly matches this option's
                            // station are re-ruled, not subtypes, and the cast depends on that
                            // type deriving from AbstractRF7800SStation.
                            if (planStation.GetType() == this.Station.GetType())
                            {
                                ((AbstractRF7800SStation)planStation).ExecuteRules();
                            }
                        }

                        // Attempt to apply the rules to applicable prototype stations.
                        foreach (IStation prototypeStation in this.Station.PlatformServices.PluginStore.StationPlugins)
                        {
                            // The same exact-type filter applies to the prototype stations held by
                            // the plugin store, so new stations also follow the new setting.
                            if (prototypeStation.GetType() == this.Station.GetType())
                            {
                                ((AbstractRF7800SStation)prototypeStation).ExecuteRules();
                            }
                        }

                        // Refresh the property editor.
                        PropertyEditorHelper.RefreshPropertyEditor();
                    }
                }
            }
        }

        /// <summary>
        /// This sets the role id name prefix.
        /// </summary>
        public string RoleIDNamePrefix
        {
            get
            {
                return this.m_roleIDPrefix;
            }

            set
            {
                if (value != this.m_roleIDPrefix)
                {
                    // Check whether the value is valid.
                    Exception e;
                    // The validator allows 1 to 16 characters and applies no case change; on
                    // failure its detail is replaced by a generic invalid-prefix
                    // ArgumentException.
                    if ((this.m_roleIDNamePrefixValidator != null) && (!this.m_roleIDNamePrefixValidator.Validate(value, out e)))
                    {
                        // Throw a new exception.
                        throw new ArgumentException(CoreResource.InvalidPrefix);
                    }
                    
                    // Set the role ID name prefix.
                    this.m_roleIDPrefix = value;
                }
            }
        }

        #region Serialization Code

        /// <summary>
        /// This handles the initialization of a <c>AbstractRF7800SConfigurationOption</c> from deserialization.
        /// </summary>
        /// <param name="info">This is the serialization info instance.</param>
        /// <param name="context">This is the streaming context.</param>
        protected AbstractRF7800SConfigurationOption(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // If the identifier is missing, serializationVersion stays -1, which selects the
            // branch that restores nothing.
            try
            {
                // Retrieve the serialization identifier.
                this.serializationVersion = info.GetInt32(AbstractRF7800SConfigurationOption.SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                // Do nothing here - just write something out to the standard output.
                System.Diagnostics.Trace.WriteLine(e.Message);
            }

            // Check today's version.
            if ((this.serializationVersion == SERIALIZATION_VERSION) ||
                SerializationHelper.IsVersionSupported(
                    info, AbstractRF7800SConfigurationOption.TYPE_NAME, 
                    AbstractRF7800SConfigurationOption.SERIALIZATION_VERSION))
            {
                // Version 2, whether from the identifier or from the type-name record, carries
                // both the headset flag and the role ID prefix.
                this.m_showAdvancedHeadsetProperties = (WarningDialogOptions)info.GetInt32(AbstractRF7800SConfigurationOption.SERIALIZATION_SHOW_ADVANCED_HEADSET);
                this.m_roleIDPrefix = info.GetString(SERIALIZATION_ROLE_ID_PREFIX);
            }

            // For backward compatibility, certain members of the 
            // old version need to be handled.
            else if ((this.serializationVersion == 1) ||
                SerializationHelper.IsVersionSupported(info,
                AbstractRF7800SConfigurationOption.TYPE_NAME, 1))
            {
                // Version 1 stored only the headset flag under the same key; the role ID prefix
                // did not exist in that version.
                this.m_showAdvancedHeadsetProperties = (WarningDialogOptions)info.GetInt32("ShowAdvancedHeadsetProperties");

                // Figure out the default role id prefix based on old version.
                if (this.Station != null)
                {
                    // The default prefix comes from the station's resources when a station is
                    // known, and otherwise falls back to "RoleID".
                    this.m_roleIDPrefix = this.Station.ResourceManager.GetString("DefaultRoleIDNamePrefix");
                }
                else
                {
                    this.m_roleIDPrefix = "RoleID";
                }                
            }
            else if (serializationVersion == -1)
            {
                // No version information is available, so nothing is restored.
            }
            else
            {
                // Any other recorded version is rejected.
                throw new UnsupportedObjectVersionException(this.GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// This handles the work involved in serializing a 
        /// <c>AbstractRF7800SConfigurationOption</c>.
        /// </summary>
        /// <param name="info">This is the serialization info
        /// that will hold our info.</param>
        /// <param name="context">This is the streaming context
        /// for our context.</param>
        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            // Serialize the state of the base.
            base.GetObjectData(info, context);

            // Add pertinent data items.
            info.AddValue(AbstractRF7800SConfigurationOption.SERIALIZATION_IDENTIFIER, AbstractRF7800SConfigurationOption.SERIALIZATION_VERSION);

            // The version is also recorded under the type name, and the deserializing constructor
            // checks it alongside the identifier.
            SerializationHelper.AddSupportedVersion(
                info, AbstractRF7800SConfigurationOption.TYPE_NAME, AbstractRF7800SConfigurationOption.SERIALIZATION_VERSION);
            // The enum is stored as an int and cast back to WarningDialogOptions on load.
            info.AddValue(AbstractRF7800SConfigurationOption.SERIALIZATION_SHOW_ADVANCED_HEADSET, (int)this.m_showAdvancedHeadsetProperties);
            info.AddValue(AbstractRF7800SConfigurationOption.SERIALIZATION_ROLE_ID_PREFIX, this.m_roleIDPrefix);
        }

        #endregion Serialization Code
    }
}
