using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Utility;


namespace TorteMex.PPS.Core
{
    /// <summary>
    /// This is a collection class that we use for supporting Shambala's
    /// Option Set functionality.
    /// </summary>
    [Serializable()]
    public class OptionCollection : List<string>, IOptionCollection, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// Id to use when serializing.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "OptionCollectionSerializationVersion";

        /// <summary>
        /// Current supported version.
        /// </summary>
        private const int SERIALIZATION_VERSION = 1;

        private const string DISPLAY_VALUES = "OptionCollectionDisplayValues";
        private const string STRING_ENUM_PARENT = "OptionCollectionStringEnumParent";

        /// <summary>
        /// <see cref="DisplayValues"/>
        /// </summary>
        protected List<string> m_displayValues = new List<string>();

        /// <summary>
        /// Access the sorted List of Display Values - this is the pretty/localized list
        /// </summary>
        public List<string> DisplayValues
        {
            get { return m_displayValues; }
            set { m_displayValues = value; }
        }

        /// <summary>
        /// Default c'tor.
        /// </summary>
        public OptionCollection()
        {
        }

        /// <summary>
        /// Copy c'tor provides a deep-copy of the given <see cref="IOptionCollection"/>
        /// </summary>
        public OptionCollection( IOptionCollection other, StringEnum parent )
        {
            m_Parent = parent;

            // AddOptions clears first and Add fetches display strings through the parent, so the
            // parent must be assigned before this call.
            this.AddOptions( other.ToArray() );
        }

        protected StringEnum m_Parent = null;

        /// <summary>
        /// The <see cref="IStringEnum"/> this collection belongs to.
        /// </summary>
        public IStringEnum Parent
        {
            get { return m_Parent; }
            // Any other IStringEnum implementation throws InvalidCastException here.
            set { m_Parent = ( StringEnum ) value; }
        }

        /// <summary>
        /// Replaces the whole set rather than appending.
        /// </summary>
        public void AddOptions( params string[] options )
        {
            // We get a clean OptionSet
            this.Clear();

            foreach ( string opt in options )
            {
                // This gets the 'Display' string
                this.Add( opt );
            }
        }

        /// <summary>
        /// Appends without clearing; display strings are added in the same order, keeping both
        /// lists aligned.
        /// </summary>
        public void AddOptionRange( IEnumerable<string> options )
        {
            this.AddRange( options );
            foreach ( string item in options )
            {
                // The sequence is enumerated twice, so it must be replayable.
                this.m_displayValues.Add( this.m_Parent.GetResource( item ) );
            }
        }

        /// <summary>
        /// Requires a parent; a collection without one throws here.
        /// </summary>
        public void RefreshDisplayValues()
        {
            this.m_displayValues.Clear();
            foreach ( string item in this )
            {
                this.m_displayValues.Add( this.m_Parent.GetResource( item ) );
            }
        }

        /// <summary>
        /// Hides List.Add; calls through List&lt;string&gt; or IList skip the display list and
        /// break the alignment.
        /// </summary>
        public new void Add( string item )
        {
            base.Add( ( string ) item );
            this.m_displayValues.Add( this.m_Parent.GetResource( item ) );
        }

        public new bool Remove( string item )
        {
            bool ret = base.Remove( ( string ) item );

            if ( ret )
            {
                // Removes by display text, so with repeated display strings the first matching
                // entry is removed and later entries may shift out of alignment.
                ret = this.m_displayValues.Remove( this.m_Parent.GetResource( item ) );

            }
            return ret;
        }

        public new void Clear()
        {
            // The base list and display list are cleared together so indexes stay aligned.
            base.Clear();
            m_displayValues.Clear();
        }

        #region ISerializable Members

        protected OptionCollection( SerializationInfo info, StreamingContext context )
        {
            try
            {
                int num = info.GetInt32( SERIALIZATION_IDENTIFIER );

                if ( num == OptionCollection.SERIALIZATION_VERSION )
                {
                    this.m_Parent = ( StringEnum ) info.GetValue( STRING_ENUM_PARENT, typeof( StringEnum ) );
                    this.m_displayValues = ( List<string> ) info.GetValue( DISPLAY_VALUES, typeof( List<string> ) );
                    // The key "2" must match the one written in GetObjectData.
                    this.m_backup = ( List<string> ) info.GetValue( "2", typeof( List<string> ) );
                }
                else
                {
                    throw new UnsupportedObjectVersionException( this.GetType(), num );
                }
            }
            catch ( SerializationException se )
            {
                System.Diagnostics.Trace.WriteLine( se.Message );
            }
        }


        /// <summary>
        /// Needed as we are saving our internal ArrayList to serialize,
        /// We save a copy of our collection in the OnDeserialization event.
        /// NOTE: We have to have a working ArrayList AND a field in order
        /// to serialize correctly.
        /// </summary>
        List<string> m_backup = null;

        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            SerializationHelper.Initialize( this, info );

            info.AddValue( SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION );
            info.AddValue( STRING_ENUM_PARENT, this.m_Parent );
            info.AddValue( DISPLAY_VALUES, m_displayValues );

            // NOTE:
            // Since list is marked as serializible, a copy of the
            // list will be backed up before calling GetObjectData. In that, in
            // order for this to work, we need to make a copy of our base list,
            // add the string value to it and then offer this as the new value.
            // Otherwise we don't save anything because the internal list may be
            // readonly and get an InvalidOperationException since we are trying to
            // add into a fixed size collection.
            //
            // As an alternative, it is also possible to implement the OnDeserialization
            // interface and do the copy in this member.
            this.m_backup = new List<string>( this );
            // Items are stored in a separate list and restored in OnDeserialization.
            info.AddValue( "2", this.m_backup );
        }

        private bool m_deserializationProcessed;

        /// <summary>
        /// So the opposite of above.
        /// </summary>
        public void OnDeserialization( object sender )
        {
            // Guards against the callback running more than once and duplicating items.
            if ( false == m_deserializationProcessed )
            {
                base.Clear();

                // Uses base.Add so display strings are not recomputed; the deserialized display
                // list is kept as is.
                foreach ( string item in this.m_backup )
                    base.Add( item );

                this.m_deserializationProcessed = true;
            }
        }
        #endregion
        #region IOptionCollection Members

        /// <summary>
        /// Explicit implementation routes the interface call to List&lt;string&gt;.ToArray.
        /// </summary>
        string[] IOptionCollection.ToArray()
        {
            return this.ToArray();
        }

        #endregion
    }
}
