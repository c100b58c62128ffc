/*
 * Exposes one element of an IList as a property-grid property. The descriptor stores the list and
 * an index, reads the element through the list indexer, and writes it by invoking the list type's
 * set_Item through reflection. The property type comes from the list's first element. SetAttribute
 * edits the descriptor's attribute array in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.Validation;

namespace TorteMex.PPS.Core
{
    internal class ListItemPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The reference object must be an IList with at least one element; otherwise the cast or
        /// the read of element 0 throws.
        /// </summary>
        public ListItemPropertyDescriptor( int propertyIndex, Object referenceObject, String name, Attribute[] attributes )
            : base( name, attributes )
        {
            m_itemIndex = propertyIndex;
            m_list = ( System.Collections.IList ) referenceObject;
            m_listType = m_list.GetType();
            // Element 0 sets PropertyType for every index. For example, with a list holding an int
            // and then a string, the descriptor for index 1 still reports int.
            m_itemType = m_list[ 0 ].GetType();
        }

        #region Overrides - overriden members of PropertyDescriptor

        int m_itemIndex = -1;
        System.Collections.IList m_list = null;
        Type m_listType = null;
        Type m_itemType = null;

        public override object GetValue( object component )
        {
            return m_list[ m_itemIndex ];
        }

        /// <summary>
        /// The component argument is not used; the write always goes to the list captured in the
        /// constructor, at the stored index.
        /// </summary>
        public override void SetValue( object component, object value )
        {
            object[] args = new object[ 2 ];
            args[ 0 ] = m_itemIndex;
            args[ 1 ] = value;

            m_list.GetType().InvokeMember("set_Item",System.Reflection.BindingFlags.InvokeMethod, null, m_list, args);
        }

        public override bool CanResetValue( object component )
        {
            return false;
        }

        public override Type ComponentType
        {
            get { return m_listType; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return m_itemType; }
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public override void ResetValue( object component )
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public override bool ShouldSerializeValue( object component )
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Use this method to add to or modify descriptions of controlled property
        /// </summary>
        public void SetAttribute( Attribute attribute )
        {
            if ( null == attribute )
                return;

            bool found = false;

            // Compares exact runtime types, so an attribute replaces only an entry of the very
            // same class, not a base or derived one; each matching entry is overwritten.
            for ( int i = 0; i < AttributeArray.Length; i++ )
            {
                if ( ( object ) AttributeArray[ i ].GetType() == ( object ) attribute.GetType() )
                {
                    AttributeArray[ i ] = attribute;
                    found = true;
                }
            }
            // When no entry matched, the array is copied into one a slot longer and the new
            // attribute goes last.
            if ( false == found )
            {
                Attribute[] newAttributes = new Attribute[ AttributeArray.Length + 1 ];
                AttributeArray.CopyTo( newAttributes, 0 );
                newAttributes[ AttributeArray.Length ] = attribute;
                AttributeArray = newAttributes;
            }
        }
    }
}
