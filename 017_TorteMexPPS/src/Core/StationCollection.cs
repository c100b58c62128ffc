/*
 * Holds stations in a CollectionBase list and presents them to a property grid. GetProperties
 * makes one StationCollectionPropertyDescriptor per current index, and each one reads its station
 * back through the collection indexer. The converters turn a station into its Name, either
 * expandable or not, and turn a collection into "...". Descriptors keep an index rather than a
 * station, so after items are added or removed an existing descriptor refers to whichever station
 * now sits at its position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core
{
    [ System.ComponentModel.TypeConverter( typeof( IStationConverter ) ) ]
    [ Serializable() ]
    public class StationCollection : CollectionBase, IStationCollection, ICustomTypeDescriptor
    {
        #region IStationCollection Members

        public void Add( IStation Station )
        {
            List.Add( Station );
        }

        public void Remove( IStation Station )
        {
            List.Remove( Station );
        }

        /// <summary>
        /// Returns null instead of throwing when the index is at or past Count. For example, Count
        /// 2 with index 2 gives null. A negative index passes the check and reaches List, which
        /// throws.
        /// </summary>
        public IStation this[ int index ]
        {
            get
            {
                if ( Count > index )
                    return ( IStation ) List[ index ];
                else
                    return null;
            }
        }

        /// <summary>
        /// Matches by Name rather than by reference, so two distinct stations with equal names
        /// count as the same. The argument's Name is read once for each stored item, and an empty
        /// collection returns false.
        /// </summary>
        public bool Contains( IStation Station )
        {
            bool ret = false;
            foreach ( IStation s in List )
            {
                if ( s.Name.Equals( Station.Name ) )
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Appends every station to the target without clearing it first, so existing entries stay
        /// and duplicates can result; both collections then share the same station references.
        /// </summary>
        public void CopyTo( StationCollection collection )
        {
            foreach ( IStation st in List )
            {
                collection.Add( st );
            }
        }

        #endregion

        #region ITypeDescriptionContext Members

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName( this, true );
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes( this, true );
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName( this, true );
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter( this, true );
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        public object GetEditor( Type editorBaseType )
        {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        public EventDescriptorCollection GetEvents( Attribute[] attributes )
        {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents( this, true );
        }

        /// <summary>
        /// Every descriptor from GetProperties reads through this collection, so the collection
        /// itself is reported as the owner for all of them.
        /// </summary>
        public object GetPropertyOwner( PropertyDescriptor pd )
        {
            return this;
        }

        /// <summary>
        /// The attribute filter is ignored; the result is the same per-index set that the
        /// parameterless overload builds.
        /// </summary>
        public PropertyDescriptorCollection GetProperties( Attribute[] attributes )
        {
            return GetProperties();
        }

        /// <summary>
        /// Builds descriptors named by position. For example, three stations give #0, #1 and #2,
        /// each displayed as Station and described by its station's name.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection topCollection = new PropertyDescriptorCollection( null );
            for ( int i = 0; i < this.List.Count; i++ )
            {
                StationCollectionPropertyDescriptor newPropertyDescriptor = new StationCollectionPropertyDescriptor( this, i );
                topCollection.Add( newPropertyDescriptor );
            }
            return topCollection;
        }

        #endregion
    }

    /// <summary>
    /// Property descriptor for the station at one fixed index of a StationCollection; the component
    /// argument supplied by the grid is not used, and reads go through the stored collection.
    /// </summary>
    public class StationCollectionPropertyDescriptor: PropertyDescriptor,IStationCollectionPropertyDescriptor
    {
        protected const string poundSign = "#";
        protected const string stationDisplayName = "Station";
        public const string threeDots = "...";

		StationCollection collection = null;
		int index = -1;

		public StationCollectionPropertyDescriptor( StationCollection coll, int idx )
			: base( poundSign + idx.ToString(), null )
		{
			this.collection = coll;
			this.index = idx;
		}

		#region ITypeDescriptionContext Members

		public override AttributeCollection Attributes
		{
			get
			{
				// A new empty collection is returned on each call, so the grid sees no attributes
				// on these entries.
				return new AttributeCollection( null );
			}
		}

		public override bool CanResetValue( object component )
		{
			return true;
		}

		public override Type ComponentType
		{
			get
			{
				return this.collection.GetType();
			}
		}

		public override string DisplayName
		{
			get
			{
                return stationDisplayName;
			}
		}

		public override string Description
		{
			get
			{
				// The indexer returns null for an index past the end, which gives an empty
				// description rather than an exception.
				IStation station = collection[ index ] as IStation;
				if ( null != station )
					return station.Name;
				return String.Empty;
			}
		}

		public override TypeConverter Converter
		{
			get
			{
                // A fresh non-expandable converter on each call shows the station as its Name,
                // without child properties.
                return new StationNoExpandConverter();
			}
		}

		public override object GetValue( object component )
		{
			return this.collection[ index ];
		}

		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public override string Name
		{
            get { return poundSign + index.ToString(); }
		}

		public override Type PropertyType
		{
			get
			{
				// Uses the runtime type of the station currently at the index, so the index must
				// still lie within the collection.
				return this.collection[index].GetType();
			}
		}

		public override void ResetValue( object component )
		{
		}

		public override bool ShouldSerializeValue( object component )
		{
			return true;
		}

		public override void SetValue( object component, object value )
		{
		}

		#endregion
	}

    /// <summary>
    /// Expandable variant: a station shows as its Name and the grid can open its child properties.
    /// Any other conversion falls through to ExpandableObjectConverter.
    /// </summary>
    public class StationConverter : ExpandableObjectConverter, IStationConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is IStation)
            {
                // Try to build a non empty string
                IStation station = (IStation)value;
                return station.Name;
            }
            return base.ConvertTo(context, culture, value, destType);
        }
    }
    /// <summary>
    /// Produces the same Name text as StationConverter, but derives from plain TypeConverter, so
    /// the entry cannot be expanded.
    /// </summary>
    public class StationNoExpandConverter : TypeConverter, IStationNoExpandConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is IStation)
            {
                // Try to build a non empty string
                IStation station = (IStation)value;
                return station.Name;
            }
            return base.ConvertTo(context, culture, value, destType);
        }
    }

	/// <summary>
	/// Shows any StationCollection as the literal "..." in string form. Because it stays
	/// expandable, the grid lists the per-index entries from the collection's GetProperties beneath
	/// it.
	/// </summary>
	public class StationCollectionConverter : ExpandableObjectConverter, IStationCollectionConverter
	{
		public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destType )
        {
			object res = null;
			if ( destType == typeof( string ) && value is StationCollection )
			{
				res = "...";
			}
			else
			{
				res = base.ConvertTo( context, culture, value, destType );
			}
			return res;
        }
    }
}
