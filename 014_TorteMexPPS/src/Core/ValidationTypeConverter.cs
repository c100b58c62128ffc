using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
 
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
  /// <summary>
  /// Designed to surround a datatype converter and wrap the ConvertFrom functionality by 
  /// checking for \a ValidatorAttribute that may have been associated with this property.
  /// </summary>
  public class ValidationTypeConverter : TypeConverter, IValidationTypeConverter
  {
    /// <summary>
    /// looks up the TypeConverter for this property by on PropertyDescriptor.PropertyType
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    private static TypeConverter GetConverter( ITypeDescriptorContext context )
    {
      // The property's declared type picks the wrapped converter. Context and its
      // PropertyDescriptor must be non-null, so every forwarding member below throws without them.
      return TypeDescriptor.GetConverter( context.PropertyDescriptor.PropertyType );
    }//private static TypeConverter GetConverter

    #region TypeConverter

    /// <summary>
    /// These members forward unchanged to the wrapped converter. Only ConvertFrom and the
    /// null-context ConvertTo behave differently.
    /// </summary>
    public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
    {
      return GetConverter(context).CanConvertFrom( context, sourceType );
    }//public override bool CanConvertFrom()

    public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
    {
      object obj = context.Instance;
      // When the grid edits a DynamicPropertyBag, validators are looked up on its
      // PropertyDisplayManager, not on the bag itself.
      if ( context.Instance is DynamicPropertyBag )
      {
        obj = ((DynamicPropertyBag)context.Instance).PropertyDisplayManager;
      }

      TypeConverter converter = TypeDescriptor.GetConverter( context.PropertyDescriptor.PropertyType );
      object retVal = null;

      // A failed conversion is swallowed only for properties that have a validator. The raw input
      // is returned unconverted so the validator can reject it while the user stays in the edit
      // cell. Without a validator the original exception is rethrown.
      try
      {
        retVal = converter.ConvertFrom( context, culture, value );
      }      
      catch (Exception) 
      {
        // Do not allow the property grid to lose focus
        // keep the user in the 'edit window' of the property 
        if ( ValidatorAttribute.HasValidator( obj, context.PropertyDescriptor.Name ) )        
         retVal = value;
        else 
         throw;
      }
      return retVal;
    }//public override object ConvertFrom()

    public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
    {
      return GetConverter(context).CanConvertTo( context, destinationType );
    }//public override bool CanConvertTo()


    public override object ConvertTo( ITypeDescriptorContext context, 
      CultureInfo culture, object value, Type destinationType )
    {
      // Without a context there is no property type to look up, so TypeConverter's default applies
      // (ToString for a string destination).
      if ( context == null )
      {
        return base.ConvertTo( context, culture, value, destinationType );
      }//if context == null

      return GetConverter(context).ConvertTo( context, culture, value, destinationType );
    }//public override object ConvertTo()


    public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
    {
      return GetConverter(context).CreateInstance( context, propertyValues );
    }//public override object CreateInstance()


    public override bool GetCreateInstanceSupported( ITypeDescriptorContext context )
    {
      return GetConverter(context).GetCreateInstanceSupported( context );
    }//public override bool GetCreateInstanceSupported()


    public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context,
        object value, Attribute[] attributes )
    {
      return GetConverter(context).GetProperties( context, value, attributes );
    }//public override PropertyDescriptorCollection GetProperties()


    public override bool GetPropertiesSupported( ITypeDescriptorContext context )
    {
      return GetConverter(context).GetPropertiesSupported( context );
    }//public override bool GetPropertiesSupported()


    public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
    {
      return GetConverter(context).GetStandardValues( context );
    }//public override StandardValuesCollection GetStandardValues


    public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
    {
      return GetConverter(context).GetStandardValuesExclusive( context );
    }//public override bool GetStandardValuesExclusive()


    public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
    {
      return GetConverter(context).GetStandardValuesSupported( context );
    }//public override bool GetStandardValuesSupported()


    public override bool IsValid( ITypeDescriptorContext context, object value )
    {
      return GetConverter(context).IsValid( context, value );
    }//public override bool IsValid()
    #endregion  // TypeConverter
  }//public class ValidationTypeConverter
}//namespace TorteMex.PPS.Core
