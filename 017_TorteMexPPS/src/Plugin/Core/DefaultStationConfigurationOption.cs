namespace TorteMex.PPS.Plugin.Core
{
    using System;
    using System.ComponentModel;
    using TorteMex.PPS.Core.Contracts;
    using TorteMex.PPS.Plugin.SPG;
    using System.Runtime.Serialization;
    using TorteMex.PPS.Plugin.SPG.Validation;
    using System.Windows.Forms;
    using TorteMex.PPS.Utility;

    /// <summary>
    /// This is a default implementation of <c>IDefaultStationConfigurationOption</c>.  
    /// </summary>
    [Serializable]
    public class DefaultStationConfigurationOption : ConfigOptionManager, IDefaultStationConfigurationOption
    {
        /// <summary>
        /// Serialization identifier.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "DefaultStationConfigurationOptionSerializationVersion";
        
        /// <summary>
        /// Serialization version.
        /// </summary>
        private const int SERIALIZATION_VERSION = 1;
        
        /// <summary>
        /// Serialization key of the name prefix.
        /// </summary>
        private const string SERIALIZATION_NAME_PREFIX = "NamePrefix";

        /// <summary>
        /// This holds the name prefix.
        /// </summary>
        protected string m_namePrefix;

        /// <summary>
        /// This is the station that the <c>DefaultStationConfigurationOption</c> is associated with.
        /// </summary>
        private IAbstractStation m_station;

        /// <summary>
        /// This is the string property validator attribute associated with the name prefix property.
        /// </summary>
        private StringPropertyValidatorAttribute m_namePrefixValidator = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultStationConfigurationOption"/> class.
        /// </summary>
        public DefaultStationConfigurationOption()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultStationConfigurationOption"/> class.
        /// </summary>
        /// <param name="other">An existing <see cref="DefaultStationConfigurationOption"/> that's used to initialize
        /// another instance.</param>
        public DefaultStationConfigurationOption(DefaultStationConfigurationOption other)
            : base(other)
        {
            // Station and the name prefix validator are not copied, so the copy validates
            // NamePrefix only after its Station is set.
            this.m_namePrefix = other.m_namePrefix;
        }

        /// <summary>
        /// This is a reference to the <c>IAbstractStation</c> object that owns the collection of
        /// <c>IDefaultStationConfigurationOption</c>s.
        /// </summary>
        [Browsable(false)]
        public IAbstractStation Station
        {
            get
            {
                return this.m_station;
            }

            set
            {
                // A null station is rejected. Assigning the same station again leaves the current
                // validator as it is.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Check if reference on the config option is being changed.
                if (!object.ReferenceEquals(this.m_station, value))
                {
                    // Set the station.
                    this.m_station = value;

                    // Get the name restrictions.
                    string pattern;
                    CharacterCasing casing;
                    int minLength;
                    int maxLength;
                    // The prefix may be at most four characters shorter than the station's maximum
                    // name length, capped at 10 and never below the minimum. For example, min 1
                    // and max 12 gives 8, max 20 gives 10, and min 3 with max 5 gives 3.
                    this.m_station.GetNameRestrictions(out pattern, out casing, out minLength, out maxLength);

                    // Update the max length.
                    maxLength = Math.Max(minLength, Math.Min(maxLength - 4, 10));

                    // Check if pattern exists.
                    if (pattern == null)
                    {
                        // Create the validators.
                        this.m_namePrefixValidator = new StringPropertyValidatorAttribute(true, true, true, casing, minLength, maxLength);
                    }
                    else
                    {
                        // Create the validators.
                        this.m_namePrefixValidator = new StringPropertyValidatorAttribute(pattern, casing, minLength, maxLength);
                    }
                }
            }
        }

        /// <summary>
        /// This clones that which implements it.
        /// </summary>
        /// <returns>This returns a new instance of the implementing object.</returns>
        public virtual object Clone()
        {
            return new DefaultStationConfigurationOption(this);
        }

        /// <summary>
        /// This is the name prefix.
        /// </summary>
        [Description("This is the prefix that will be used to assign a name to a newly created station.")]
        [Category("General")]
        [DisplayName("Name Prefix")]
        public string NamePrefix
        {
            get
            {
                return this.m_namePrefix;
            }

            set
            {
                // The comparison runs before casing is applied, so a value that differs only in
                // case still goes through validation and normalization.
                if (value != this.m_namePrefix)
                {
                    // Check if the validator has been defined.
                    if (this.m_namePrefixValidator != null)
                    {
                        // Apply any modifications to the character casing prior to validating to help reduce confusion.
                        if (this.m_namePrefixValidator.Casing == CharacterCasing.Upper)
                        {
                            // Casing is normalized before validating, so "abc" passes an
                            // upper-case rule and is stored as "ABC".
                            value = value.ToUpper();
                        }
                        else if (this.m_namePrefixValidator.Casing == CharacterCasing.Lower)
                        {
                            value = value.ToLower();
                        }

                        // Check whether the value is valid.
                        Exception e;
                        // On failure the inner exception, if present, is thrown so that the caller
                        // sees the underlying cause.
                        if (!this.m_namePrefixValidator.Validate(value, out e))
                        {
                            // Check if an inner exception exists.
                            if (e.InnerException == null)
                            {
                                throw e;
                            }

                            throw e.InnerException;
                        }
                    }

                    // With no validator, which is the case until Station is set, any value is
                    // stored as given.
                    this.m_namePrefix = value;
                }
            }
        }

        /// <summary>
        /// This is the default handler for the <c>RolledBack</c> event.
        /// </summary>
        public virtual void OnRolledBack()
        {
        }

        // ---------------------------------------
        // Serialization Code
        // ---------------------------------------

        /// <summary>
        /// This handles the initialization of a <c>DefaultStationConfigurationOption</c> from deserialization.
        /// </summary>
        /// <param name="info">This is the serialization info instance.</param>
        /// <param name="context">This is the streaming context.</param>
        protected DefaultStationConfigurationOption(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // Retrieve the serialization identifier.
                int serilizationVersion = info.GetInt32(DefaultStationConfigurationOption.SERIALIZATION_IDENTIFIER);
                if (serilizationVersion == SERIALIZATION_VERSION)
                {
                    // The prefix is read only for an exact version match; other versions are
                    // rejected.
                    this.m_namePrefix = (string)info.GetValue(SERIALIZATION_NAME_PREFIX, typeof(string));
                }
                else
                {
                    throw new UnsupportedObjectVersionException(this.GetType(), serilizationVersion);
                }
            }
            catch (SerializationException e)
            {
                // Do nothing here - just write something out to the standard output.
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// This handles the work involved in serializing a <c>DefaultStationConfigurationOption</c>.
        /// </summary>
        /// <param name="info">This is the serialization info that will hold our info.</param>
        /// <param name="context">This is the streaming context for our context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serialize the state of the base.
            base.GetObjectData(info, context);

            // Add pertinent data items.
            info.AddValue(DefaultStationConfigurationOption.SERIALIZATION_IDENTIFIER, DefaultStationConfigurationOption.SERIALIZATION_VERSION);
            // The prefix is written as is, and it may be null.
            info.AddValue(DefaultStationConfigurationOption.SERIALIZATION_NAME_PREFIX, this.m_namePrefix);
        }
    }
}
