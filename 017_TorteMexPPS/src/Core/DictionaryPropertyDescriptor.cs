using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.Validation;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// A generic property descriptor that allows the control author
    /// to change the value, displayName, description and multiple other meta properties.
    /// This property descriptor does not have a recursive structure so it can not deliver child
    /// descriptors.
    /// </summary>
    internal class DictionaryPropertyDescriptor : DynamicPropertyDescriptor
    {
        /// <summary>
        /// Default c'tor
        /// </summary>
        /// <param name="key">The key (property name, not display name), that this property descriptor belongs to.</param>
        /// <param name="baseDescriptor">Used for all other values (Name, Description, CustomAttributes etc.)</param>
        /// <param name="d">The reference to our dictionary, must NOT be null</param>
        public DictionaryPropertyDescriptor(PropertyDescriptor baseDescriptor, object key, IDictionary d)
            : base(baseDescriptor)
        {
            // The key is kept as object but SetValue casts it to string, so only string keys can
            // be written through this descriptor.
            m_key = key;
            m_dictionary = d;
        }

        IDictionary m_dictionary;
        object m_key;

        /// <summary>
        /// <see cref="PropertyDescriptor.PropertyType"/>
        /// </summary>
        public override Type PropertyType
        {
            // The type is read from the current entry, so a missing key or a null value fails here
            // rather than returning a declared type.
            get { return m_dictionary[m_key].GetType(); }
        }

        /// <summary>
        /// <see cref="PropertyDescriptor.SetValue(object, object)"/>
        /// </summary>
        public override void SetValue(object component, object value)
        {
            // PropertyDescriptors have a unique instance for every object.
            // We can use the reference to our owner class for invoking
            // the notification methods.
            // NOTE: Make sure that the PropertyDescriptor that we use is indeed
            // created for the component we are trying to access. We can not use
            // the PropertyDescriptorCollection to find the right descriptor, since
            // the owner is actually the Control, and the component may not be equal
            // to the Control we are browsing...
            // Additionally, methods of this kind can NOT be declared in the baseclass.
            object targetComponent = component;
            // Property bags route validation and notification to their display manager instead of
            // the bag itself.
            if ( component is IDynamicPropertyBag ) 
                targetComponent = ( ( IDynamicPropertyBag ) component ).PropertyDisplayManager;

            // Create a TypeConverter from the old property value and try do convert
            Type desiredType = m_dictionary[m_key].GetType();
            // A null value throws here, before any conversion is tried.
            Type valueType = value.GetType();
            if ( desiredType != valueType )
            {
                // Only the first TypeConverterAttribute on the stored value's type is used,
                // including inherited ones.
                Object[] typeAttributes = desiredType.GetCustomAttributes( typeof( TypeConverterAttribute ), true );
                if ( typeAttributes.Length > 0 )
                {
                    TypeConverterAttribute workConverter = ( TypeConverterAttribute ) typeAttributes[ 0 ];
                    string converterTypeName = workConverter.ConverterTypeName;
                    if ( converterTypeName != null )
                    {
                        // Type.GetType resolves only names it can find from this assembly or
                        // assembly-qualified names; an unresolved name silently skips conversion.
                        Type converterType = Type.GetType( converterTypeName );
                        if ( converterType != null )
                        {
                            TypeConverter typeConverter = Activator.CreateInstance( converterType ) as TypeConverter;
                            if ( typeConverter != null && typeConverter.CanConvertFrom( valueType ) )
                            {
                                // The context carries the old value so the converter can see which
                                // instance it is replacing.
                                TypeDescriptorContext context = new TypeDescriptorContext( this, m_dictionary[ m_key ] );
                                // Conversion uses the current thread culture, so text such as
                                // decimal numbers is parsed the way the user typed it.
                                value = typeConverter.ConvertFrom( context, System.Threading.Thread.CurrentThread.CurrentCulture, value );
                                valueType = value.GetType();
                            }
                        }
                    }
                }
            }
            // Reached both when no converter applied and when the converter produced another type;
            // the dictionary never receives a value of a different type.
            if ( desiredType != valueType )
                throw new System.InvalidOperationException( String.Format( "Cannot change property type from {0} to {1}", desiredType.FullName, valueType.FullName ) );

            IAbstractWaveformManager mgr = targetComponent as IAbstractWaveformManager;
            if ( null != mgr )
            {
                // A waveform manager owns the write: the dictionary is not touched here and no
                // validation or PropertyChanged call is made by this method.
                mgr.SetProperty( ( string ) m_key, value );
            }
            else
            {
                Exception ex = null;
                // A failed validation without an exception is ignored silently, leaving the old
                // value in place.
                if ( PropertyValidator.Validate( targetComponent, ( string ) m_key, value, out ex ) )
                {
                    // The notification is raised only after the dictionary holds the new value, so
                    // listeners read the updated entry.
                    m_dictionary[ m_key ] = value;

                    // Inform component owner of new value by raising valueChanging/valueChanged events:
                    if ( targetComponent is IPropertyChanged )
                        ( ( IPropertyChanged ) targetComponent ).PropertyChanged( ( string ) m_key );
                }
                else if ( null != ex )
                    throw ex;
            }
        }

        /// <summary>
        /// <see cref="PropertyDescriptor.GetValue(object)"/>
        /// </summary>
        public override object GetValue(object component)
        {
            return m_dictionary[m_key];
        }
    }
}
