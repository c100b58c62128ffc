using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.Serialization;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// Provides a type supporting an enumertion of strings. Used as a member of the <see cref="Property"/>
    /// class.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( StringEnumConverter ) )]
    public class StringEnum : IStringEnum, ICloneable, ISerializable
    {
        /// <summary>
        /// Id to use when version checking
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "StringEnumSerializationVersion";

        /// <summary>
        /// Current supported version.
        /// </summary>
        private const int SERIALIZATION_VERSION = 1;

        /// <summary>
        /// These keys name the serialized fields; changing any breaks reading data already written.
        /// </summary>
        private const string OPTION_COLLECTION_REFERENCE = "IOptionCollectionReference";
        private const string CURRENT_VALUE = "StringEnumCurrentValue";
        private const string DEFAULT_VALUE = "StringEnumDefaultValue";
        private const string OWNER_PROPERTY_NAME = "OwnerPropertyName";
        private const string OWNER_WAVEFORM = "OwnerWaveform";

        /// <summary>
        /// <see cref="OptionSet"/>
        /// </summary>
        IOptionCollection m_optionSet;

        /// <summary>
        /// <see cref="ResourceMgr"/>
        /// </summary>
        [NonSerialized]
        protected ResourceManager m_resourceManager;

        /// <summary>
        /// <see cref="OwnerProperty"/>
        /// </summary>
        string m_ownerPropertyName;

        /// <summary>
        /// <see cref="OwnerWaveform"/>
        /// </summary>
        IAbstractWaveformManager m_ownerWaveform;

        /// <summary>
        /// Backing store for <see cref="Value"/>
        /// </summary>
        string m_currentValue = string.Empty;

        /// <summary>
        /// Backing store for <see cref="Default"/>
        /// </summary>
        string m_default = string.Empty;

        /// <summary>
        /// Default c'tor. Initialies the class with a new, empty <see cref="OptionCollection"/>
        /// </summary>
        public StringEnum()
        {
            // The collection asks its parent for display strings on every Add, so the parent must
            // be set before options are added.
            this.m_optionSet = new OptionCollection();
            this.m_optionSet.Parent = this;
        }

        /// <summary>
        /// Copy c'tor exectutes a deep copy.
        /// </summary>
        public StringEnum( StringEnum other )
        {
            m_ownerPropertyName = other.m_ownerPropertyName;
            m_ownerWaveform = other.m_ownerWaveform;
            m_resourceManager = other.m_resourceManager;
            // The options are copied into a new collection owned by this instance, so the clone's
            // display strings resolve against its own resource manager.
            m_optionSet = new OptionCollection( other.OptionSet, this );
            m_default = other.m_default;
            m_currentValue = other.m_currentValue;
        }

        /// <summary>
        /// Copy c'tor exectutes a deep copy.
        /// </summary>
        public StringEnum( IStringEnum other )
        {
            // Copies through the interface; the option collection is rebuilt with this as parent,
            // as in the other copy constructor.
            m_ownerPropertyName = other.OwnerPropertyName;
            m_ownerWaveform = other.OwnerWaveform;
            m_resourceManager = other.ResourceMgr;
            m_optionSet = new OptionCollection( other.OptionSet, this );
            m_default = other.Default;
            m_currentValue = other.Value;
        }

        /// <summary>
        /// Clears out this StringEnum object of all its existing values.
        /// Provides a way to override default serialization using a new
        /// OptionCollection, if needed. Defaults the currentValue as well.
        /// </summary>
        public void Reset()
        {
            // A new collection replaces the old one, so any outside reference to the old set keeps
            // its options.
            this.m_optionSet = new OptionCollection();
            this.m_optionSet.Parent = this;
            this.m_default = string.Empty;

            string oldValue = m_currentValue;
            this.m_currentValue = string.Empty;
            // Raises ValueChanged even when the value was already empty.
            this.OnValueChanged( oldValue, m_currentValue );
        }

        /// <summary>
        /// OwnerPropertyName
        /// </summary>
        public string OwnerPropertyName
        {
            get { return m_ownerPropertyName; }
            set
            {
                // The equality check only skips a redundant write; nothing is raised either way.
                if ( value != m_ownerPropertyName )
                {
                    m_ownerPropertyName = value;
                }
            }
        }

        /// <summary>
        /// OwnerWaveform
        /// </summary>
        public IAbstractWaveformManager OwnerWaveform
        {
            get { return m_ownerWaveform; }
            set
            {
                if ( !object.ReferenceEquals( value, m_ownerWaveform ) )
                {
                    m_ownerWaveform = value;
                }
            }
        }

        /// <summary>
        /// A reference to the <see cref="IOptionCollection"/> that is responsible for 
        /// holding the valid Shambala options for this <see cref="StringEnum"/>
        /// </summary>
        public IOptionCollection OptionSet
        {
            get { return m_optionSet; }
            // The setter does not reparent the collection; a collection whose Parent is another
            // enum will fetch display strings from that enum.
            set { m_optionSet = value; }
        }

        /// <summary>
        /// The value this <see cref="StringEnum"/> represents..
        /// </summary>
        public string Value
        {
            get { return this.m_currentValue; }
            set
            {
                // Only keys in the option set are accepted, not display strings; callers holding
                // display text should go through DisplayToKey first.
                if ( false == m_optionSet.Contains( value ) )
                    throw new ApplicationException( value + "is an invalid value" );

                string oldValue = m_currentValue;
                m_currentValue = value;
                // Raised even when the new value equals the old one.
                this.OnValueChanged( oldValue, m_currentValue );
            }
        }

        /// <summary>
        /// Implements a strongly-typed changed event (<see cref="StringEnum.ValueChanged()"/>)
        /// </summary>
        public event StringEnumValueChanged ValueChanged;

        protected virtual void OnValueChanged( string oldValue, string newValue )
        {
            if ( null != this.ValueChanged )
                ValueChanged( this, oldValue, newValue );
        }

        /// <summary>
        /// Gets or sets the resource-manager accociated with this StringEnum.
        /// </summary>
        /// <remarks>
        /// The OptionCollection will ask for resource-keys by enum-value to allow clients
        /// to display enum-values as localized strings.
        /// </remarks>
        public ResourceManager ResourceMgr
        {
            get { return this.m_resourceManager; }
            set
            {
                m_resourceManager = value;
                // Display strings are recomputed at once so they match the new resource manager.
                this.m_optionSet.RefreshDisplayValues();
            }
        }

        /// <summary>
        /// Returns the resource for the supplied proeprty name.
        /// </summary>
        public string GetResource( string propertyName )
        {
            // Lookup order: owner waveform, then "Owner_Key" resource, then plain key, then the
            // key itself. Example: owner "Mode", key "Fast" tries "Mode_Fast" before "Fast".
            string res = null;

            // Without a resource manager the waveform is not consulted either, and the key is
            // returned unchanged.
            if ( null != this.ResourceMgr )
            {
                if ( null != this.m_ownerWaveform && null != this.m_ownerPropertyName )
                    res = this.m_ownerWaveform.GetDisplayString( this.m_ownerPropertyName, propertyName );


                if ( null == res && null != this.m_ownerPropertyName )
                    res = this.ResourceMgr.GetString( string.Format( "{0}_{1}", this.m_ownerPropertyName, propertyName ) );

                if ( null == res )
                    res = this.ResourceMgr.GetString( propertyName );
            }

            if ( null == res )
                res = propertyName;

            return res;
        }

        #region Overrides

        /// <summary>
        /// Returns our string-representation.
        /// </summary>
        public override string ToString()
        {
            // Can return null after a failed deserialization left the value unset.
            return this.Value;
        }
        #endregion

        #region IStringEnum Members
        public string Default
        {
            get
            {
                return this.m_default;
            }
            set
            {
                // The default is stored without checking it against the option set, so the
                // fallback below may set a value that is not an option.
                this.m_default = value;

                //make sure that we are not now showing a non-existant
                // value.
                if ( !this.m_optionSet.Contains( this.m_currentValue ) )
                {
                    string oldValue = m_currentValue;
                    m_currentValue = m_default;
                    this.OnValueChanged( oldValue, m_currentValue );
                }
            }
        }

        /// <summary>
        /// Convert a name back to a Key
        /// </summary>
        /// <param name="keyName">the name of the thing to convert</param>
        /// <returns>the key value corresponding to the passed in name if the option exists, otherwise the original string</returns>
        public string KeyToDisplay(string keyName)
        {
            string retVal = keyName;

            if (this.OptionSet.Contains(keyName))
            {
                // Relies on DisplayValues staying index-aligned with the keys.
                retVal = this.OptionSet.DisplayValues[this.OptionSet.IndexOf(retVal)];
            }

            return retVal;
        }


        /// <summary>
        /// Convert a display value back to a Key
        /// </summary>
        /// <param name="displayName">the display string for an option</param>
        /// <returns>the key value corresponding to the passed in display string </returns>
        public string DisplayToKey(string displayName)
        {
            string retVal = displayName;

            if (this.OptionSet.DisplayValues.Contains(displayName))
            {
                // With duplicate display strings the first matching key wins.
                retVal = this.OptionSet[this.OptionSet.DisplayValues.IndexOf(retVal)];
            }

            return retVal;
        }

        #endregion

        #region IEquatable<IStringEnum> Members

        /// <summary>
        /// Returns whether we are equal to the supplied obj.
        /// </summary>
        public override bool Equals( object comp )
        {
            // Reference equality is checked first; a different instance compares field by field.
            bool res = base.Equals( comp );

            if ( false == res )
            {
                if ( comp is IStringEnum )
                {
                    IStringEnum se = ( IStringEnum ) comp;
                    res = Equals( se );
                }
                else if ( comp is string )
                {
                    string str = ( string ) comp;
                    res = Equals( str );
                }
            }
            return res;
        }

        /// <summary>
        /// Returns whether we are equal to the supplied type.
        /// </summary>
        public bool Equals( IStringEnum comp )
        {
            // Resource manager and owner waveform must be the same instances, not just equal; a
            // null comp throws.
            bool res = ( comp.Value == Value &&
                        object.ReferenceEquals( comp.ResourceMgr, ResourceMgr ) &&
                        object.ReferenceEquals( comp.OwnerWaveform, OwnerWaveform ) &&
                        comp.OwnerPropertyName == OwnerPropertyName &&
                        comp.Default == Default );

            if ( res )
            {
                // Options are compared as sets of equal size, ignoring order; duplicates can make
                // unequal sets compare equal.
                res = ( OptionSet.Count == comp.OptionSet.Count );
                if ( res )
                {
                    foreach ( string optionToTest in comp.OptionSet )
                    {
                        if ( false == OptionSet.Contains( optionToTest ) )
                        {
                            res = false;
                            break;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns whether we are equal to the supplied type.
        /// </summary>
        public bool Equals( string comp )
        {
            bool res = ( Value == comp );
            return res;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Returns an interface to a deep-copy of this object.
        /// </summary>
        public object Clone()
        {
            return new StringEnum( this );
        }

        #endregion
        #region ISerializable Members

        /// <summary>
        /// Protected c'tor, provides serialization support.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected StringEnum( SerializationInfo info, StreamingContext context )
        {
            try
            {
                // A missing or wrong field throws SerializationException, which is caught below
                // and leaves fields at their defaults.
                int num = info.GetInt32( SERIALIZATION_IDENTIFIER );

                if ( num == SERIALIZATION_VERSION )
                {
                    m_optionSet = ( IOptionCollection ) info.GetValue( OPTION_COLLECTION_REFERENCE, typeof( IOptionCollection ) );
                    m_currentValue = info.GetString( CURRENT_VALUE );
                    m_default = info.GetString( DEFAULT_VALUE );

                    m_ownerPropertyName = info.GetString( OWNER_PROPERTY_NAME );

                    // Read as object so a stored null or non-manager owner is simply not assigned.
                    object tmpOwner = info.GetValue( OWNER_WAVEFORM, typeof(object));
                    if (tmpOwner is IAbstractWaveformManager)
                    {
                        m_ownerWaveform = (IAbstractWaveformManager)tmpOwner;
                    }
                }
                else
                {
                    // This exception is not caught here and propagates to the caller.
                    throw new UnsupportedObjectVersionException( this.GetType(), num );
                }
            }
            catch ( SerializationException se )
            {
                // The object is still created, possibly with null option set and null values.
                System.Diagnostics.Trace.WriteLine( se.Message );
            }
        }

        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            // Runs before our own fields are added.
            SerializationHelper.Initialize( this, info );

            info.AddValue( SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION );
            info.AddValue( OPTION_COLLECTION_REFERENCE, m_optionSet );
            info.AddValue( CURRENT_VALUE, m_currentValue );
            info.AddValue( DEFAULT_VALUE, m_default );
            info.AddValue( OWNER_PROPERTY_NAME, m_ownerPropertyName );
            // The owner waveform is serialized with the enum, so it must itself be serializable.
            info.AddValue( OWNER_WAVEFORM, m_ownerWaveform );
        }

        #endregion
    }
}
