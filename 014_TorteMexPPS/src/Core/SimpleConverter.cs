/*
 * Lets a property grid expand an object into child entries and show a one-line summary of it.
 * ConvertTo takes the summary from an IDisplayValueAttribute in the object's dynamic attributes.
 * GetProperties first collects one entry per item of the object's generic List fields through
 * GetListProperties. It then adds the reflected instance properties and the keys of property-bag
 * or Dictionary<string, object> properties, dropping those marked non-browsable, non-applicable or
 * not visible. Finally it orders the reflected and dictionary entries by display order and places
 * the list entries after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.ComponentModel;

namespace TorteMex.PPS.Core
{
    using TorteMex.PPS.Core.Contracts;

    public class SimpleConverter : ExpandableObjectConverter, ISimpleConverter
    {     
        /// <summary>
        /// Placed before the type name in each list-item title built by GetListProperties, and
        /// exposed as a string through TypePrefix.
        /// </summary>
        private const char TYPE_PREFIX = '&';

        /// <summary>
        /// Returns the character used to prefix item types in list titles.
        /// </summary>
        public static string TypePrefix
        {
            get { return TYPE_PREFIX.ToString(); }  
        } 

        /// <summary>
        /// Which destination types can be converted is left entirely to ExpandableObjectConverter;
        /// only the string output is customized, in ConvertTo.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// For a string destination, null gives empty text and so does an object without dynamic
        /// attributes. An object with dynamic attributes but no display value falls through to the
        /// ExpandableObjectConverter result.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value == null)
                    return string.Empty;

                // Retrieve the IDynamicDisplayValue object
                if (value.GetType().GetInterfaces().Contains(typeof(IDynamicAttributes)))
                {
                    // Object-level dynamic attributes are looked up under the type name, and the
                    // first IDisplayValueAttribute found supplies the text.
                    List<Attribute> attributes = ((IDynamicAttributes)value).GetAttributes(value.GetType().Name);
                    foreach (Attribute attribute in attributes)
                    {
                        if (attribute is IDisplayValueAttribute)
                            return ((IDisplayValueAttribute)attribute).DisplayValue;
                    }     
                }
                else
                    return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
 
        /// <summary>
        /// The incoming attributes filter reaches only GetListProperties; reflected and dictionary
        /// entries are not filtered by it.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Get the list item properties
            PropertyDescriptorCollection props = GetListProperties(context, value, attributes);

            // Copy the list item properties to a separate collection
            PropertyDescriptorCollection originalProps = new PropertyDescriptorCollection(null);
            // The list entries are copied aside before props gains more entries, so their names
            // can be appended to the end of the sort order later.
            foreach (PropertyDescriptor prop in props)
                originalProps.Add(prop); 

            // Create the property collection and ArrayList and add
            // items to a sortable ArrayList (required by PropertyDescriptorCollection)
            ArrayList propOrder = new ArrayList();
            // Non-public instance properties are included along with public ones. Unreadable
            // properties are skipped. Property-bag typed properties are left to the second pass,
            // which shows the bag's contents instead of the bag itself.
            foreach (PropertyInfo pinfo in value.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                if (!pinfo.CanRead || pinfo.PropertyType.FullName.Contains("TorteMex.PPS.Core.Contracts.IDynamicPropertyBag"))
                    continue;

                Attribute[] attr = null;
                // For objects with dynamic attributes, the attributes registered under the
                // property name replace the reflected ones entirely. BrowsableAttribute(false) or
                // ApplicableAttribute(false) hides the property, matched by attribute equality.
                if (value is IDynamicAttributes)
                {
                    List<Attribute> attrList = ((IDynamicAttributes)value).GetAttributes(pinfo.Name);
                    if (attrList.Contains(new BrowsableAttribute(false)) || attrList.Contains(new ApplicableAttribute(false)))
                        continue;

                    bool containsConverter = false, containsValidator = false;
                    // The loop stops at the first converter, so ValidationTypeConverter is added
                    // exactly when a validator is present and no TypeConverterAttribute is; an
                    // explicit converter is never replaced.
                    foreach (Attribute a in attrList)
                    {
                        if (a is TypeConverterAttribute)
                        {
                            containsConverter = true;
                            break;
                        }
                        else if (a is IValidatorAttribute)
                        {
                            containsValidator = true;
                        }
                    }
                    if (containsValidator && !containsConverter)
                        attrList.Add(new TypeConverterAttribute(typeof(ValidationTypeConverter)));

                    attr = new Attribute[attrList.Count];
                    attrList.CopyTo(attr, 0);
                }
                else
                {
                    // Objects without dynamic attributes use the reflected attributes, where only
                    // Browsable(false) hides a property; ApplicableAttribute is not checked on
                    // this path.
                    ICollection<object> attrList = pinfo.GetCustomAttributes(true);
                    if (attrList.Contains(new BrowsableAttribute(false)))
                        continue;

                    // Convert the attributes to an attribute array
                    attr = new Attribute[attrList.Count];
                    attrList.CopyTo(attr, 0);
                }

                // Create a new property with the dynamic property descriptor
                PropertyDescriptor pd = TypeDescriptor.CreateProperty(value.GetType(), pinfo.Name, pinfo.PropertyType, attr);
                // The reflected descriptor is wrapped so the attributes below can be set on it one
                // at a time.
                DynamicPropertyDescriptor dynamicProperty = new DynamicPropertyDescriptor(pd);

                // Loop thru the attributes and look for ordering and visibility info
                IDisplayVisibleAttribute visibleAttr = null;
                IDisplayOrderAttribute orderAttr = null;
                // A property with no attributes is marked enabled, always shown and given order
                // int.MaxValue, the same default as a missing DisplayOrder.
                if (attr.Length == 0)
                {
                    dynamicProperty.SetAttribute(new DisplayEnabledAttribute(true));
                    props.Add(dynamicProperty);
                    propOrder.Add(new PropertyOrderPair(dynamicProperty.Name, int.MaxValue));
                }
                else
                {
                    // Every attribute is copied onto the descriptor. If several order or
                    // visibility attributes appear, the last of each kind wins, and an attribute
                    // implementing both interfaces counts only as an order attribute.
                    foreach (Attribute a in attr)
                    {
                        if (a is IDisplayOrderAttribute)
                            orderAttr = (IDisplayOrderAttribute)a;
                        else if (a is IDisplayVisibleAttribute)
                            visibleAttr = (IDisplayVisibleAttribute)a;

                        dynamicProperty.SetAttribute(a);
                    }

                    // Only an explicit DisplayVisible of false hides the property; its name enters
                    // propOrder either way.
                    if (visibleAttr == null)
                        props.Add(dynamicProperty);
                    else if(visibleAttr.DisplayVisible)
                        props.Add(dynamicProperty);
                    propOrder.Add(new PropertyOrderPair(dynamicProperty.Name, orderAttr == null ? 
                        int.MaxValue : orderAttr.DisplayOrder));
                }                
            }

            // The second pass expands dictionaries: each key of a property bag's MyProperties, or
            // of a Dictionary<string, object> property, becomes its own entry.
            foreach (PropertyInfo pinfo in value.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                Dictionary<string, object> dict = null;
                IDynamicAttributes idyn = null;
                if (pinfo.PropertyType.FullName.Contains("TorteMex.PPS.Core.Contracts.IDynamicPropertyBag"))
                {
                    // Get the dictionary and dynamic attributes
                    IDynamicPropertyBag idb = (IDynamicPropertyBag)pinfo.GetValue(value, null);
                    // The bag's PropertyDisplayManager supplies the attributes for its keys.
                    dict = idb.MyProperties; idyn = idb.PropertyDisplayManager;
                }
                if (pinfo.PropertyType == typeof(Dictionary<string, object>))
                {
                    dict = (Dictionary<string, object>)pinfo.GetValue(value, null);
                    // For a plain dictionary property, attributes come from the owning object's
                    // display manager if it is a property bag, otherwise from the object itself.
                    // idyn stays null when the object provides neither.
                    if (value is IDynamicPropertyBag)
                        idyn = ((IDynamicPropertyBag)value).PropertyDisplayManager;
                    else idyn = value as IDynamicAttributes;
                }
 
                if (dict != null)
                {
                    foreach (string name in dict.Keys)
                    {
                        Attribute[] attr = null;
                        if (idyn != null)
                        {
                            // A nested bag is shown only when at least one of its keys is marked
                            // Applicable(true) in idyn. Keys without an IApplicableAttribute do
                            // not count, so an empty nested bag is hidden.
                            if (dict[name] is IDynamicPropertyBag)
                            {
                                // The property is a sub dictionary. If all of it's sub-properties return non-applicable,
                                // don't show it. 
                                IDynamicPropertyBag idbPropBag = (IDynamicPropertyBag)dict[name];
                                bool applicableSet = false;
                                foreach (string subProp in idbPropBag.MyProperties.Keys)
                                {
                                    Attribute tempAttr = idyn.GetAttribute(subProp, typeof(IApplicableAttribute));
                                    if (tempAttr == null || !((IApplicableAttribute)tempAttr).Applicable)                                    
                                        continue;
                                    applicableSet = true; break;                             
                                }

                                // Don't show the property
                                if (!applicableSet) 
                                    continue;
                            }

                            // Retrieve the attributes of the property
                            List<Attribute> attrList = idyn.GetAttributes(name);
                            // The same hiding and ValidationTypeConverter rules as in the
                            // reflected pass apply to each key.
                            if (attrList.Contains(new BrowsableAttribute(false)) || attrList.Contains(new ApplicableAttribute(false)))
                                continue;
                            bool containsConverter = false, containsValidator = false;
                            foreach (Attribute a in attrList)
                            {
                                if (a is TypeConverterAttribute)
                                {
                                    containsConverter = true;
                                    break;
                                }
                                else if (a is IValidatorAttribute)
                                {
                                    containsValidator = true;
                                }
                            }
                            if (containsValidator && !containsConverter)
                                attrList.Add(new TypeConverterAttribute(typeof(ValidationTypeConverter)));

                            attr = new Attribute[attrList.Count];
                            attrList.CopyTo(attr, 0);
                        }
                        else 
                        {
                            // With no attribute source the entry gets no attributes, so the
                            // attr.Length == 0 branch below shows it and marks it enabled.
                            attr = new Attribute[0];
                        } 

                        // Create a new property with the dynamic property descriptor
                        PropertyDescriptor pd = TypeDescriptor.CreateProperty(value.GetType(), name, dict[name] == null ? typeof(object) : dict[name].GetType(), attr);
                        // The entry's type comes from the key's current value, or object when that
                        // value is null. The descriptor is bound to the key name and the
                        // dictionary itself.
                        DictionaryPropertyDescriptor dynamicProperty = new DictionaryPropertyDescriptor(pd, name, dict);
                        // Loop thru the attributes and look for ordering and visibility info
                        IDisplayVisibleAttribute visibleAttr = null;
                        IDisplayOrderAttribute orderAttr = null;
                        if (attr.Length == 0)
                        {
                            dynamicProperty.SetAttribute(new DisplayEnabledAttribute(true));
                            props.Add(dynamicProperty);
                            propOrder.Add(new PropertyOrderPair(dynamicProperty.Name, int.MaxValue));
                        }
                        else
                        {
                            foreach (Attribute a in attr)
                            {
                                if (a is IDisplayOrderAttribute)
                                    orderAttr = (IDisplayOrderAttribute)a;
                                else if (a is IDisplayVisibleAttribute)
                                    visibleAttr = (IDisplayVisibleAttribute)a;

                                dynamicProperty.SetAttribute(a);
                            }

                            if (visibleAttr == null)
                                props.Add(dynamicProperty);
                            else if (visibleAttr.DisplayVisible)
                                props.Add(dynamicProperty);
                            propOrder.Add(new PropertyOrderPair(dynamicProperty.Name, orderAttr == null ?
                                int.MaxValue : orderAttr.DisplayOrder));
                        }                        
                    }
                }
            }

            // ArrayList.Sort uses PropertyOrderPair's own comparison and is not stable, so entries
            // with equal order values may come out in any relative order.
            propOrder.Sort(); 

            ArrayList propOrderStrings = new ArrayList(); 
            foreach (PropertyOrderPair pair in propOrder)
                propOrderStrings.Add(pair.Name);
            // List-item entries have no PropertyOrderPair, so their display names are appended
            // after the ordered names.
            foreach (PropertyDescriptor prop in originalProps)
                propOrderStrings.Add(prop.DisplayName);

            // Sort with a name array puts the named descriptors first in that order and the rest
            // after them.
            return props.Sort((string[])propOrderStrings.ToArray(typeof(string)));
        }

        /// <summary>
        /// Builds one ListItemPropertyDescriptor per item of each non-null generic List held in a
        /// non-public instance field. Each descriptor gets the list, the item's index and a title.
        /// Entries are kept only when browsable and when no earlier entry has the same title. The
        /// result is ordered with DescriptorComparer.
        /// </summary>
        public PropertyDescriptorCollection GetListProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Create the collection of list item properties
            PropertyDescriptorCollection props = new PropertyDescriptorCollection(null);

            // For waveforms we do not want to show any list type properties, do not
            // execute the following code
            if (value is IAbstractWaveformManager)
                return props;

            // Search for generic lists in the class.
            IEnumerable<FieldInfo> fieldInfos =
                from info in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                select info;

            int fieldCount = 0;
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                // The field type is matched by its name text, e.g.
                // System.Collections.Generic.List`1[...].
                if (fieldInfo.FieldType.ToString().Contains("System.Collections.Generic.List"))
                {
                    object list = fieldInfo.GetValue(value);
                    if (list != null)
                    {
                        // ToArray is called through reflection and its result cast to object[].
                        // The cast succeeds for lists of reference types through array covariance;
                        // a list of value types yields null and is skipped.
                        object[] items = list.GetType().InvokeMember("ToArray", BindingFlags.InvokeMethod, null, list, null) as Object[];
                        if (items != null)
                        {
                            Dictionary<Type, int> droppedTimes = new Dictionary<Type, int>();
                            int propCount = 0;
                            foreach (object item in items)
                            {
                                // These are the list field's own attributes, added to every item's
                                // attribute set below.
                                ICollection<object> fieldBrowsableAttrList = fieldInfo.GetCustomAttributes(true);

                                // Create the title for the item.
                                string title = TypePrefix + item.GetType().Name;
                                // Counts items per type within this list only, and a repeat gets
                                // the incremented count appended: three items of type Pump give
                                // "&Pump", "&Pump2" and "&Pump3".
                                if (!droppedTimes.ContainsKey(item.GetType()))
                                    droppedTimes[item.GetType()] = 1;
                                else
                                    title += droppedTimes[item.GetType()] += 1;

                                // Find attributes for this item
                                List<Attribute> attrList = null;
                                if (item.GetType().GetInterfaces().Contains(typeof(IDynamicAttributes)))
                                {
                                    // Item-level dynamic attributes are keyed by the item's type
                                    // name, and the last DisplayNameAttribute found replaces the
                                    // generated title.
                                    attrList = ((IDynamicAttributes)item).GetAttributes(item.GetType().Name);
                                    foreach (Attribute a in attrList)
                                    {
                                        if (a is DisplayNameAttribute)
                                            title = ((DisplayNameAttribute)a).DisplayName;
                                    }
                                }
                                else
                                {
                                    attrList = new List<Attribute>();
                                }

                                // Add the requested attributes
                                attrList.AddRange(attributes);

                                // Add the item's attributes
                                object[] itemAttrs = item.GetType().GetCustomAttributes(true);
                                foreach (Attribute a in itemAttrs)
                                    attrList.Add(a);

                                // Get the list field's attributes as well
                                foreach (Attribute a in fieldBrowsableAttrList)
                                    attrList.Add(a);

                                // The owning object can add attributes for this entry under its
                                // title; they come last in the attribute array.
                                if (value is IDynamicAttributes)
                                    attrList.AddRange(((IDynamicAttributes)value).GetAttributes(title));

                                ListItemPropertyDescriptor itemPropDesc = new ListItemPropertyDescriptor(propCount, list, title, attrList.ToArray());
                                // propCount advances for every item, including ones not added, so
                                // it always equals the item's position in the list.
                                propCount++; 

                                // Only add it to the list if it is browsable (i.e. true by attribute or empty)
                                if (itemPropDesc.Attributes.Contains(new BrowsableAttribute(true)))
                                {
                                    // Titles must be unique in props, so a later item whose title
                                    // matches an existing entry, for instance through a shared
                                    // display name, is dropped.
                                    bool containsProp = false;
                                    foreach (PropertyDescriptor p in props)
                                    {
                                        if (p.Name == title)
                                        {
                                            containsProp = true; 
                                            break;
                                        }
                                    }
                                    if (!containsProp) props.Add(itemPropDesc); 
                                }
                            }
                            fieldCount++;
                        }
                    } 
                }
            }
            return props.Sort(new DescriptorComparer());   
        }
    }
}
