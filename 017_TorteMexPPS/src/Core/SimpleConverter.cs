using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
   /// <summary>
   /// A generic TypeConverter that is used by <see cref="SmartPropertyGrid.SmartPropertyGridView"/> to automatically construct 
   /// a <see cref="PropertyDescriptorCollection"/> for a given data object.
   /// </summary>
   public class SimpleConverter : ExpandableObjectConverter, ISimpleConverter
   {
      #region PROTECTED_FIELDS

      /// <summary>
      /// Prefix of generated list item names, for example "&amp;Foo". It is exposed as a string
      /// through TypePrefix.
      /// </summary>
      private const char TYPE_PREFIX = '&';

      #endregion

      #region PUBLIC_PROPERTIES

      public static string TypePrefix
      {
         get { return TYPE_PREFIX.ToString(); }
      }

      #endregion

      #region ExpandableObjectConvertor_Overrides

      /// <summary>
      /// Returns whether the data object can be converted to the specified type.
      /// </summary>
      /// <remarks>
      /// The override defers to the base class.
      /// </remarks>
      /// <param name="context">A System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
      /// <param name="destinationType"> A System.Type that represents the type you want to convert to.</param>
      /// <returns>True if the data object can be converted to the specified type; otherwise false.</returns>
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
         return base.CanConvertTo(context, destinationType);
      }


      /// <summary>
      /// Returns the string representation of the data object.
      /// </summary>
      /// <remarks>
      /// Returns the string representation of the data object when the specified type is <see cref="String"/>.
      /// Otherwise, it returns the result of the base class which will usually be the value of the DisplayName property.
      /// </remarks>
      /// <param name="context">A System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
      /// <param name="culture">A System.Globalization.CultureInfo. If null is passed, the current culture is assumed.</param>
      /// <param name="value">The System.Object to convert.</param>
      /// <param name="destinationType">The System.Type to convert the value parameter to.</param>
      /// <returns>An System.Object that represents the converted value.</returns>
      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
         // For strings, null gives empty, and a value without IDynamicAttributes also gives empty.
         // A value with IDynamicAttributes but no IDisplayValueAttribute falls through to the base
         // conversion.
         if (destinationType == typeof(string))
         {
            if (value == null)
               return string.Empty;

            // Because this converter is in charge of the objects within
            // the top-level collection (i.e., the monopoles), let's employ
            // our own convention for generating the value's textual
            // representation. First we'll check for IDynamicAttributes.
            // This holds dynamic ConverterTypeAttributes, which may specify
            // a DisplayValue to convert. If there is none present, we'll
            // fall back on the base conversion.

            if (value.GetType().GetInterfaces().Contains(typeof(IDynamicAttributes)))
            {
               List<Attribute> attrs = ((IDynamicAttributes)value).GetAttributes(value.GetType().Name);
               foreach (Attribute attr in attrs)
               {
                  // Any IDisplayValueAttribute implementation matches, and the first one wins.
                  if (attr is IDisplayValueAttribute)
                     return ((IDisplayValueAttribute)attr).DisplayValue;
               }
            }
            else
               return string.Empty;
         }

         return base.ConvertTo(context, culture, value, destinationType);
      }


      /// <summary>Gets the properties for a given data object.</summary>
      /// <remarks> 
      /// The method builds a collection of properties applicable to the <see cref="ListItemPropertyDescriptor"/> and adds 
      /// them to a <see cref="PropertyDescriptorCollection"/> instance by calling <see cref="GetListProperties"/>.
      /// It merges these with property descriptors created on the fly based on any compile-time attribute decorations present 
      /// on the instance of object. In adding these to the total collection, it checks for the <see cref="BrowsableAttribute"/> 
      /// having a value of "False", which would also mask any dynamic attributes sent in at runtime.
      /// </remarks>
      /// <param name="context">A System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
      /// <param name="value">An System.Object that specifies the type of array for which to get properties.</param>
      /// <param name="attributes">An array of type System.Attribute that is used as a filter.</param>
      /// <returns>A System.ComponentModel.PropertyDescriptorCollection with the properties that are exposed for this data object</returns>
      public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
                                             object value, Attribute[] attributes)
      {
         // First let's handle the case of a top-level collection of elements of a type
         // other than the core data objects we want (monopoles).
         PropertyDescriptorCollection propertyDescriptors = GetListProperties(context, value, attributes);
         // Copy of the list item descriptors, taken before reflected properties are added to
         // propertyDescriptors. It is used at the end to place list items after the ordered
         // properties.
         PropertyDescriptorCollection listDescriptors = new PropertyDescriptorCollection(null);

         foreach (PropertyDescriptor pd in propertyDescriptors)
         {
            listDescriptors.Add(pd);
         }

         System.Collections.ArrayList arrPropOrderPair = new System.Collections.ArrayList();
         // Non-public instance properties are included as well as public ones.
         PropertyInfo[] origInst = value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

         foreach (PropertyInfo property in origInst)
         {
            // Property bags are skipped here and expanded in the dictionary pass below. The test
            // is a substring of the type's full name, so any type whose name contains it counts as
            // a bag.
            if (property.CanRead && !property.PropertyType.FullName.Contains("TorteMex.PPS.Core.Contracts.IDynamicPropertyBag"))
            {
               Attribute[] attrs = null;
               // When the value supplies dynamic attributes, they replace the property's
               // compile-time attributes entirely. Otherwise the compile-time ones, inherited
               // included, are used.
               if (value is IDynamicAttributes)
               {
                  List<Attribute> propAttributes =
                     ((IDynamicAttributes)value).GetAttributes(property.Name);
                  // Contains compares by Equals, so the property is hidden when the list holds an
                  // attribute equal to Browsable(false) or Applicable(false).
                  if (propAttributes.Contains(new BrowsableAttribute(false)) ||
                      propAttributes.Contains(new ApplicableAttribute(false)))
                     continue;

                  //Conditionally add TypeConverter for CWS validation
                  bool blnHasTypeConverter = false;
                  bool blnHasValidator = false;
                  // The loop stops at the first TypeConverterAttribute. A property with a
                  // validator and no explicit converter gets ValidationTypeConverter, and an
                  // explicit converter is kept.
                  foreach (Attribute attr in propAttributes)
                  {
                     if (attr is TypeConverterAttribute)
                     {
                        blnHasTypeConverter = true;
                        break;
                     }
                     else if (attr is IValidatorAttribute)
                     {
                        blnHasValidator = true;
                        continue;
                     }
                  }
                  if (blnHasValidator && blnHasTypeConverter == false)
                     propAttributes.Add(new TypeConverterAttribute(typeof(ValidationTypeConverter)));

                  attrs = new Attribute[propAttributes.Count];
                  propAttributes.CopyTo(attrs, 0);
               }
               else
               {
                  ICollection<object> compileAttributes = property.GetCustomAttributes(true);

                  // Only Browsable(false) hides a property in this branch. ApplicableAttribute is
                  // not checked.
                  if (compileAttributes.Contains(new BrowsableAttribute(false)))
                     continue;

                  attrs = new Attribute[compileAttributes.Count];
                  compileAttributes.CopyTo(attrs, 0);
               }

               PropertyDescriptor basePropDescriptor =
                  TypeDescriptor.CreateProperty(
                  value.GetType(),
                  property.Name,
                  property.PropertyType,
                  attrs);

               DynamicPropertyDescriptor propDescriptor =
                  new DynamicPropertyDescriptor(basePropDescriptor);

               IDisplayVisibleAttribute vsbl = null;
               IDisplayOrderAttribute ord = null;

               // A property with no attributes is shown enabled and sorts last with
               // Int32.MaxValue.
               if (attrs.Length == 0)
               {
                  propDescriptor.SetAttribute(new DisplayEnabledAttribute(true));
                  propertyDescriptors.Add(propDescriptor);

                  // If the current property doesn't have the DisplayOrder attribute, add it to the ArrayList with maxvalue
                  arrPropOrderPair.Add(new PropertyOrderPair(propDescriptor.Name, Int32.MaxValue));
               }
               else
               {
                  // SetAttribute replaces an attribute of the same exact type. If several order or
                  // visibility attributes are present, the last one wins.
                  foreach (Attribute attr in attrs)
                  {
                     if (attr is IDisplayOrderAttribute)
                        ord = (IDisplayOrderAttribute)attr;
                     else if (attr is IDisplayVisibleAttribute)
                        vsbl = (IDisplayVisibleAttribute)attr;

                     propDescriptor.SetAttribute(attr);
                  }

                  // A property is hidden only by a DisplayVisible attribute that is false. Its
                  // order pair is still recorded, and Sort ignores names that are not in the
                  // collection.
                  if (vsbl == null)
                  {
                     propertyDescriptors.Add(propDescriptor);
                  }
                  else
                  {
                     if (vsbl.DisplayVisible == true)
                        propertyDescriptors.Add(propDescriptor);
                  }

                  // If the property has the DisplayOrder attribute, add it to the ArrayList
                  arrPropOrderPair.Add(new PropertyOrderPair(propDescriptor.Name, (ord == null) ? Int32.MaxValue : ord.DisplayOrder));
               }
            }
         }

         // Get all the dictionary properties
         foreach (PropertyInfo property in origInst)
         {
            // Second pass: each key of a bag's or plain dictionary's contents becomes its own
            // property.
            Dictionary<string, object> dicMyDynamicProperties = null;
            IDynamicAttributes searcher = null;

            // find any properties that are a IDynamicPropertyBag.
            if (property.PropertyType.FullName.Contains("TorteMex.PPS.Core.Contracts.IDynamicPropertyBag"))
            {
               // For a bag, attributes come from its PropertyDisplayManager, not from the owning
               // value.
               IDynamicPropertyBag propertyObject = (IDynamicPropertyBag)property.GetValue(value, null);
               dicMyDynamicProperties = propertyObject.MyProperties;

               //NOTE: can't cast IDynamicPropertyBag to IDynamicAttributes cause C# doesn't let us
               searcher = propertyObject.PropertyDisplayManager;
            }
#pragma warning disable 252
            else if (property.PropertyType == typeof(Dictionary<string, object>))
            {
               // For a plain Dictionary<string, object>, attributes come from the value's own
               // display manager if the value is a bag. Otherwise they come from the value itself
               // when it implements IDynamicAttributes, or from nowhere.
               dicMyDynamicProperties = (Dictionary<string, object>)property.GetValue(value, null);
               if (value is IDynamicPropertyBag)
               {
                  searcher = ((IDynamicPropertyBag)value).PropertyDisplayManager;
               }
               else
               {
                  searcher = value as IDynamicAttributes;
               }
            }
#pragma warning restore 252

            if (dicMyDynamicProperties != null)
            {
               foreach (string key in dicMyDynamicProperties.Keys)
               {
                  Attribute[] attrs = null;

                  if (searcher != null)
                  {
                     // A nested bag is shown only if at least one of its keys has an
                     // IApplicableAttribute with Applicable true in the outer searcher. A key with
                     // no such attribute counts as not applicable.
                     if (dicMyDynamicProperties[key] is IDynamicPropertyBag)
                     {
                        IDynamicPropertyBag obj = (IDynamicPropertyBag)dicMyDynamicProperties[key];
                        bool foundApplicableBagItem = false;
                        foreach (string bagPropertyName in obj.MyProperties.Keys) {
                           Attribute bagPropertyApplicableAttribute = searcher.GetAttribute(bagPropertyName, typeof(IApplicableAttribute));
                           if (bagPropertyApplicableAttribute != null) {
                              IApplicableAttribute appCast = (IApplicableAttribute)bagPropertyApplicableAttribute;
                              if (appCast.Applicable) {
                                 foundApplicableBagItem = true;
                                 break;
                              }
                           }
                        }
                        if (!foundApplicableBagItem) {
                           continue;
                        }
                     }

                     List<Attribute> propAttributes = searcher.GetAttributes(key);

                     if (propAttributes.Contains(new BrowsableAttribute(false)) ||
                        propAttributes.Contains(new ApplicableAttribute(false)))
                        continue;

                     //Conditionally add TypeConverter for CWS validation
                     bool blnHasTypeConverter = false;
                     bool blnHasValidator = false;
                     foreach (Attribute attr in propAttributes)
                     {
                        if (attr is TypeConverterAttribute)
                        {
                           blnHasTypeConverter = true;
                           break;
                        }
                        else if (attr is IValidatorAttribute)
                        {
                           blnHasValidator = true;
                           continue;
                        }
                     }
                     if (blnHasValidator && blnHasTypeConverter == false)
                        propAttributes.Add(new TypeConverterAttribute(typeof(ValidationTypeConverter)));

                     attrs = new Attribute[propAttributes.Count];
                     propAttributes.CopyTo(attrs, 0);
                  }
                  else //ie. no dynamic attributes manager
                  {
                     // With no attribute source, every key is shown enabled and sorts last.
                     attrs = new Attribute[0];
                  }

                  // The property type is taken from the entry's current runtime type, and a null
                  // entry gives object.
                  PropertyDescriptor basePropDescriptor =
                     TypeDescriptor.CreateProperty(
                     value.GetType(),
                     key,
                     dicMyDynamicProperties[key] == null ? typeof(object) : dicMyDynamicProperties[key].GetType(),
                     attrs);

                  DictionaryPropertyDescriptor propDescriptor =
                     new DictionaryPropertyDescriptor(basePropDescriptor, key, dicMyDynamicProperties);

                  IDisplayVisibleAttribute vsbl = null;
                  IDisplayOrderAttribute ord = null;

                  if (attrs.Length == 0)
                  {
                     propDescriptor.SetAttribute(new DisplayEnabledAttribute(true));
                     propertyDescriptors.Add(propDescriptor);

                     // If the current property doesn't have the DisplayOrder attribute, add it to the ArrayList with maxvalue
                     arrPropOrderPair.Add(new PropertyOrderPair(propDescriptor.Name, Int32.MaxValue));
                  }
                  else
                  {
                     foreach (Attribute attr in attrs)
                     {
                        if (attr is IDisplayOrderAttribute)
                           ord = (IDisplayOrderAttribute)attr;
                        else if (attr is IDisplayVisibleAttribute)
                           vsbl = (IDisplayVisibleAttribute)attr;

                        propDescriptor.SetAttribute(attr);
                     }

                     if (vsbl == null)
                     {
                        propertyDescriptors.Add(propDescriptor);
                     }
                     else
                     {
                        if (vsbl.DisplayVisible == true)
                           propertyDescriptors.Add(propDescriptor);
                     }

                     // If the property has the DisplayOrder attribute, add it to the ArrayList
                     arrPropOrderPair.Add(new PropertyOrderPair(propDescriptor.Name, (ord == null) ? Int32.MaxValue : ord.DisplayOrder));
                  }
               }
            }
         }

         // The names are ordered by their pairs, and list item display names are then appended in
         // the order GetListProperties already gave them. List items therefore always follow the
         // reflected and dictionary properties.
         arrPropOrderPair.Sort();

         System.Collections.ArrayList arrSortedProps = new System.Collections.ArrayList();
         foreach (PropertyOrderPair pair in arrPropOrderPair)
         {
            arrSortedProps.Add(pair.Name);
         }
         foreach (PropertyDescriptor pd in listDescriptors)
         {
            arrSortedProps.Add(pd.DisplayName);
         }

         return propertyDescriptors.Sort(
            (string[])arrSortedProps.ToArray(typeof(string)));
      }
      #endregion

      #region PUBLIC_METHODS
      /// <summary>
      /// Gets the properties for a given data object that implements <see cref="IEnumerable"/>
      /// </summary>
      /// <param name="context">A System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
      /// <param name="value">An System.Object that specifies the type of array for which to get properties.</param>
      /// <param name="attributes">Attributes added to the descriptor of every list item.</param>
      /// <returns>The list item descriptors, sorted by their display order.</returns>
      public PropertyDescriptorCollection GetListProperties(ITypeDescriptorContext context,
                                                         object value, params Attribute[] attributes)
      {
         // First let's handle the case of a top-level collection of elements of a type
         // other than the core data objects we want (monopoles).
         PropertyDescriptorCollection listDescriptors = new PropertyDescriptorCollection(null);

         // Get rid of IAbstractWaveformManager because it get handled in the DynamicPropertyGrid
         if (!(value is IAbstractWaveformManager))
         {
            // Only non-public instance fields are scanned. A field counts as a list when its type
            // name contains System.Collections.Generic.List.
            IEnumerable<FieldInfo> infos = value.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

            // To handle the list item properties, walk the private List fields
            // and create a ListItemPropertyDescriptor for each item. If an item
            // implements IDynamicAttributes, its DisplayName is taken from
            // the meta data.

            foreach (FieldInfo info in infos)
            {
               if (info.FieldType.ToString().Contains("System.Collections.Generic.List"))
               {
                  object list = info.GetValue(value);
                  if (list == null) continue;

                  // ToArray is called by reflection, and the result must be an object[]. A list of
                  // reference types passes through array covariance, but a List<int> gives int[]
                  // and is skipped.
                  object[] items = list.GetType().InvokeMember("ToArray", BindingFlags.InvokeMethod, null, list, null) as object[];
                  if (items == null) continue;

                  Dictionary<System.Type, int> typeCount = new Dictionary<Type, int>();

                  int index = 0;
                  foreach (object item in items)
                  {
                     ICollection<object> compileAttributes = info.GetCustomAttributes(true);

                     // Names are counted per field and per item type: the first Foo is "&Foo", the
                     // second "&Foo2", the third "&Foo3".
                     string displayName = TYPE_PREFIX + item.GetType().Name;

                     if (!typeCount.ContainsKey(item.GetType()))
                        typeCount[item.GetType()] = 1;
                     else
                        displayName += ++typeCount[item.GetType()];

                     List<Attribute> attrs = null;
                     if (item.GetType().GetInterfaces().Contains(
          typeof(IDynamicAttributes)))
                     {
                        // A DisplayNameAttribute in the item's dynamic attributes, keyed by type
                        // name, overrides the generated name, and the last one wins.
                        attrs = ((IDynamicAttributes)item).GetAttributes(item.GetType().Name);
                        foreach (Attribute attr in attrs)
                        {
                           if (attr is DisplayNameAttribute)
                              displayName = ((DisplayNameAttribute)attr).DisplayName;
                        }
                     }
                     else
                     {
                        attrs = new List<Attribute>();
                     }

                     // Attributes are collected in this order: the item's dynamic ones, the
                     // caller's, the item type's, the field's, then the owner's dynamic attributes
                     // keyed by display name.
                     attrs.AddRange(attributes);

                     foreach (Attribute attr in item.GetType().GetCustomAttributes(true))
                        attrs.Add(attr);

                     foreach (Attribute attr in compileAttributes)
                        attrs.Add(attr);

                     if (value is IDynamicAttributes)
                        attrs.AddRange(((IDynamicAttributes)value).GetAttributes(displayName));

                     ListItemPropertyDescriptor defaultDesc =
                        new ListItemPropertyDescriptor(index, list, displayName, attrs.ToArray());

                     // The index is counted before the browsable filter, so it stays the item's
                     // real position in the list even when earlier items are hidden.
                     index++;
                     // An item with no Browsable attribute passes, because AttributeCollection
                     // falls back to the default, which is browsable.
                     if (defaultDesc.Attributes.
                            Contains(new BrowsableAttribute(true)))
                     {
                        listDescriptors.Add(defaultDesc);
                     }
                  }
               }
            }
         }
         // Items are ordered by DisplayOrderAttribute, and items without one go last.
         return listDescriptors.Sort(new DescriptorComparer());
      }
      #endregion
   }
}
