/*
 * Keeps a set of attribute objects for each property name, keyed by their runtime type. The set is
 * seeded by reflecting over an object's properties and then edited through SetAttribute and
 * RemoveAttributeType. GetAttributes hands out a fresh list of the current set for one name.
 * SetAttribute keeps at most one attribute per simple type name for each property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    public class DynamicAttributeManager : IDynamicAttributeManager
    {
        /// <summary>
        /// Outer key is the property or sub-property name; inner key is the attribute's runtime
        /// type.
        /// </summary>
        private Dictionary<string, Dictionary<Type, Attribute>> m_displayAttributes = new Dictionary<string, Dictionary<Type, Attribute>>();

        public DynamicAttributeManager(object o)
        {
            // Public and non-public instance properties are scanned, and each attribute found on
            // one goes through SetAttribute, so a later attribute with the same simple type name
            // replaces an earlier one.
            PropertyInfo[] properties = o.GetType().GetProperties( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
            Object[] customAttributes;

            foreach (PropertyInfo property in properties)
            {
                // set scalar property attributes
                customAttributes = property.GetCustomAttributes(true);

                foreach (Object attr in customAttributes)
                {
                    SetAttribute(property.Name, (Attribute)attr);
                }

                // set attributes of subproperties contained in dictionaries
                if( property.PropertyType.FullName.Contains( "System.Collections.Generic.Dictionary" ) &&
                    property.PropertyType.FullName.Contains( "System.String" ) &&
                    property.PropertyType.FullName.Contains( "System.Object" ) )
                {
                    // The full-name text test lets through any type whose name mentions
                    // Dictionary, String and Object; the as-cast yields null for anything that
                    // isn't exactly Dictionary<string, Object>, and the null check skips those.
                    Dictionary<string, Object> dictSubProperties = property.GetValue( o, null ) as Dictionary<string, Object>;

                    if( dictSubProperties != null )
                    foreach( string sSubPropName in dictSubProperties.Keys )
                    {
                        // Passing null makes SetAttribute remove whatever is stored under that key
                        // name; nothing is added for the sub-property keys.
                        SetAttribute( string.Copy( sSubPropName ), null );
                    }
                }                
            }
        }

        public List<Attribute> GetAttributes(string parameterName)
        {
            Dictionary<Type, Attribute> dict = null;
            // A missing name yields an empty list rather than null; the list is new on each call,
            // so changing it leaves the stored set unchanged.
            m_displayAttributes.TryGetValue(parameterName, out dict);

            List<Attribute> attr = new List<Attribute>();

            if(dict == null)
            {
                return attr;
            }

            foreach( KeyValuePair< Type, Attribute > kvpair in dict )
            {
                attr.Add(kvpair.Value);
            }

            return attr;
        }
             
        public void SetAttribute(String parameterName, Attribute attribute)
        {
            // A null attribute clears every attribute stored for the name.
            if(attribute == null)
            {
                m_displayAttributes.Remove(parameterName);
                return;
            }

            Dictionary<Type, Attribute> oldDict = null;
            m_displayAttributes.TryGetValue(parameterName, out oldDict);

            Dictionary<Type, Attribute> newDict = null;
            if( oldDict == null )
            {
                newDict = new Dictionary<Type, Attribute>();
                
            }
            else
            {
                newDict = oldDict;

                if (attribute != null)
                {
                    // Keys are copied to an array first because removing from a Dictionary while
                    // enumerating its Keys throws. Matching is by simple Name, so types that share
                    // a class name replace each other; e.g. setting DisplayOrder(40) and then
                    // DisplayOrder(50) on IPInterface leaves only the 50.
                    Type[] keys = new Type[newDict.Count];
                    newDict.Keys.CopyTo(keys, 0);

                    for (int i = 0; i < keys.Length; i++)
                    {
                        if (keys[i].Name.Equals(attribute.GetType().Name))
                        {
                            newDict.Remove(keys[i]);
                        }
                    }
                }
                // The entry is removed so the Add below doesn't throw on a duplicate key; the same
                // inner dictionary is put back.
                m_displayAttributes.Remove(parameterName);
            }

            if (attribute != null)
            {
                newDict.Add(attribute.GetType(), attribute);
            }

            m_displayAttributes.Add(parameterName, newDict);
        }

        public void RemoveAttributeType(string parameterName, Type attributeType)
        {
            Dictionary<Type, Attribute> dict = null;
            m_displayAttributes.TryGetValue(parameterName, out dict);

            if (dict == null)
            {
                return;
            }

            // Removes only the first key that equals the given type or whose direct base type
            // does; the break is required because continuing the foreach after Remove would throw.
            // An unknown name is ignored.
            foreach (Type type in dict.Keys)
            {
                if (attributeType == type ||
                    attributeType == type.BaseType)
                {
                    dict.Remove(type);
                    break;
                }
            }
        }
    }
}
