using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.Validation;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// This represents the default waveform configuration option.
    /// </summary>
    /// <remarks>
    /// This object provides settings which enables network names to be generated uniquely.
    /// </remarks>
    [Serializable]
    public class DefaultWaveformConfigurationOption : ConfigOptionManager, IDefaultWaveformConfigurationOption
    {
        #region Private/Protected Members

        private const string            SERIALIZATION_IDENTIFIER    = "DefaultWaveformConfigurationOption"      ;
        private const int               SERIALIZATION_VERSION       = 1                                         ;
        private const string            SERIALIZATION_NAME          = "Name"                                    ;

        /// <summary>
        /// This member holds the value of Name Prefix property
        /// </summary>
        protected string                    m_namePrefix            ;

        /// <summary>
        /// Waveform this configuration object belong to
        /// </summary>
        private IAbstractWaveform           m_waveform              ;

        /// <summary>
        /// Validator used when validating the value of the Name prefix property.
        /// </summary>
        private StringPropertyValidatorAttribute m_namePrefixValidator ;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DefaultWaveformConfigurationOption()    
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">Instance to copy from</param>
        public DefaultWaveformConfigurationOption(DefaultWaveformConfigurationOption other)
            : base(other)
        {
            // Only the prefix is copied. The waveform and validator stay unset until Waveform is
            // assigned on the copy, so the copy does not check prefixes until then.
            m_namePrefix = other.m_namePrefix;
        }

        /// <summary>
        /// Cloning method of this object
        /// </summary>
        /// <returns>A new-created object with the exact same data</returns>
        public override object Clone()
        {
            return new DefaultWaveformConfigurationOption(this);
        }

        #region IDefaultWaveformConfigurationOption Interface
        /// <summary>
        /// Gets or sets the name prefix validator.
        /// </summary>
        /// <value>
        /// The name prefix validator.
        /// </value>
        [Browsable(false)]
        public virtual StringPropertyValidatorAttribute NamePrefixValidator
        {
            get { return m_namePrefixValidator; }
            set { m_namePrefixValidator = value; }
        }

        /// <summary>
        /// Gets or sets the Waveform this configuration object belong to
        /// </summary>
        /// <value>
        /// The Waveform this configuration object belong to
        /// </value>
        [Browsable(false)]
        public virtual IAbstractWaveform Waveform
        {
            get { return m_waveform; }

            set
            {
                if (value == null) { throw new ArgumentNullException("value"); }
                // The restrictions are rebuilt only when a different waveform instance is
                // assigned. Assigning the same instance again keeps the current validator.
                if (!object.ReferenceEquals(m_waveform, value))
                {
                    m_waveform = value;

                    string network_name = null;
                    CharacterCasing network_name_casing = CharacterCasing.Normal;
                    int restriction_min_length = 0;
                    int restriction_max_length = int.MaxValue;

                    IAbstractWaveformManager wf = m_waveform as IAbstractWaveformManager;
                    foreach (IStation station in m_waveform.PlatformServices.PluginStore.StationPlugins)
                    {
                        // make sure this station is included in the managed structure of the hosted waveforms
                        if (wf != null)
                        {
                            // Stations that do not support this waveform do not restrict the
                            // prefix. If the waveform is not an IAbstractWaveformManager, every
                            // station counts.
                            if (!wf.IsStationGroupSupported(new IStation[] {station}))
                            {
                                continue;
                            }
                        }
                        
                        IAbstractStation abstract_station = station as IAbstractStation;
                        if (abstract_station != null)
                        {
                            // now since this station supports this waveform
                            // let's find the restrictions on the name prefix
                            string nm;
                            CharacterCasing casing;
                            int len_min;
                            int len_max;
                            abstract_station.GetNetworkNameRestrictions(m_waveform, 
                                out nm, out casing, 
                                out len_min, out len_max);
                            // The first supporting station seeds the allowed character set, and
                            // later stations can only shrink it.
                            if (network_name == null)
                            {
                                network_name = nm;
                            }
                            else
                            {
                                // Keep only the characters every supporting station allows, so the
                                // set narrows to their intersection. Walking backwards lets Remove
                                // run without shifting the characters still to be checked.
                                for (int i = network_name.Length - 1; i >= 0; i--)
                                {
                                    char c = network_name[i];
                                    if (nm.IndexOf(c) == -1)
                                    {
                                        network_name = network_name.Remove(i, 1);
                                    }
                                }
                            }

                            // Upper casing from any one station wins and can never be undone by a
                            // later station. Lower casing reported by a station is not carried
                            // over here.
                            if (casing == CharacterCasing.Upper)
                            {
                                network_name_casing = casing;
                            }
                            // The limits narrow to the tightest range across all stations. For
                            // example, stations allowing 2..16 and 1..12 give 2..12.
                            restriction_min_length = Math.Max(restriction_min_length, len_min);
                            restriction_max_length = Math.Min(restriction_max_length, len_max);
                        }
                    }

                    // Leave space for a minimum of 3 characters in the GUID
                    restriction_max_length = Math.Max(restriction_min_length, 
                        restriction_max_length - 3);

                    // No supporting station gave a character set, so this validator is built
                    // without one and keeps only the casing and length limits.
                    if (network_name == null)
                    {
                        NamePrefixValidator =
                            new StringPropertyValidatorAttribute(true, true, true,
                                network_name_casing,
                                restriction_min_length, restriction_max_length);
                    }
                    else
                    {
                        NamePrefixValidator = new StringPropertyValidatorAttribute(network_name,
                                network_name_casing,
                                restriction_min_length, restriction_max_length);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the prefix used to name newly created networks
        /// </summary>
        [Category("General")]
        [Description("This is the prefix that will be used to assign a name to a newly created network.")]
        [DisplayName("Name Prefix")]
        public virtual string NamePrefix
        {
            get { return m_namePrefix; }
            set
            {
                // Casing and validation run only when the value changes, and with a validator
                // present. An unchanged value, or any value while no validator exists, is stored
                // as given.
                if (value != m_namePrefix)
                {
                    if (NamePrefixValidator != null)
                    {
                        // The casing is applied before validation, so a prefix that differs only
                        // in case is stored in the validator's casing and not rejected. Casing a
                        // null value here would throw.
                        if (NamePrefixValidator.Casing == CharacterCasing.Upper)
                        {
                            value = value.ToUpper();
                        }
                        else if (NamePrefixValidator.Casing == CharacterCasing.Lower)
                        {
                            value = value.ToLower();
                        }
                        Exception ex;
                        if (!NamePrefixValidator.Validate(value, out ex))
                        {
                            // When the validator wraps the underlying error, that error is thrown
                            // instead of the wrapper. A throw here leaves the stored prefix
                            // unchanged.
                            if (ex.InnerException != null)
                            {
                                throw ex.InnerException;
                            }
                            throw ex;
                        }
                    }
                }
                m_namePrefix = value;
            }
        }

        /// <summary>
        /// This function is called by the parent service when the edit request has been rolled back.
        /// </summary>
        public virtual void OnRolledBack()
        {
        }
        #endregion

        #region Serialization routines
        /// <summary>
        /// Constructor used for de-serialization purposes. This constructor is invoked by the 
        /// runtime environment.
        /// </summary>
        /// <param name="info">Object that holds the serialization data</param>
        /// <param name="context">Streaming context object</param>
        protected DefaultWaveformConfigurationOption(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // A version other than 1 throws UnsupportedObjectVersionException, which the catch
                // below does not handle. A missing entry raises SerializationException, which is
                // only traced, so the prefix stays null.
                int version = info.GetInt32(SERIALIZATION_IDENTIFIER);
                if (version == SERIALIZATION_VERSION)
                {
                    m_namePrefix = info.GetString(SERIALIZATION_NAME);
                }
                else
                {
                    throw new UnsupportedObjectVersionException(GetType(), version);
                }
            }
            catch (SerializationException ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Method called by the runtime to serialize the object
        /// </summary>
        /// <param name="info">Object that holds the serialization data</param>
        /// <param name="context">Streaming context object</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The version is written under the identifier key, and the deserialization constructor
            // checks it before reading the name.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_NAME, m_namePrefix);
        }
        #endregion
    }
}
