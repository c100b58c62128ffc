/*
 * Stores named values in a tree of bags. Top-level entries live in one dictionary, and a category
 * is simply a child bag stored under the category name. A second dictionary maps each categorized
 * property name to its category, so lookups, sets, renames and removals can be forwarded to the
 * right child. CloneProperties takes a snapshot; after that, HandleRollback(true) disposes the
 * live values and restores the snapshot, while HandleRollback(false) discards it, and both recurse
 * through child bags. Custom serialization writes both dictionaries with a version number, and
 * OnDeserialization finishes restoring them and drops entries that implement IMissingPlugin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.ComponentModel;

using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Core
{
    [Serializable()]
    [TypeConverter(typeof(SimpleConverter))]
    public class DynamicPropertyBag :
        IDynamicPropertyBag, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// Written by GetObjectData and compared with SERIALIZATION_VERSION by the deserialization
        /// constructor; any other stored value makes that constructor throw
        /// UnsupportedObjectVersionException.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "DynamicPropertyBagSerializationIdentifier";
        private const int SERIALIZATION_VERSION = 1;

        /// <summary>
        /// Top-level entries: plain values plus one child DynamicPropertyBag per category, keyed by
        /// the category name.
        /// </summary>
        private Dictionary<string, Object> m_properties = new Dictionary<string, object>();
        /// <summary>
        /// Snapshot taken by CloneProperties; null whenever no snapshot is pending, and both paths
        /// of HandleRollback set it back to null.
        /// </summary>
        private Dictionary<string, Object> m_propertiesCloned = null;
        private IPropertyDisplay m_propertyDisplayManager = null;
        /// <summary>
        /// Maps a categorized property name to the key of the child bag in m_properties that holds
        /// it; names stored directly in m_properties are not listed here.
        /// </summary>
        protected Dictionary<string, string> m_dictValueToCategory = new Dictionary<string, string>();
        /// <summary>
        /// Copy of m_dictValueToCategory taken with the snapshot and put back on rollback.
        /// </summary>
        protected Dictionary<string, string> m_dictValueToCategoryCloned = null;

        /// <summary>
        /// Guards OnDeserialization so its work runs once per instance, since a parent bag calls it
        /// on its children and the formatter may call it as well.
        /// </summary>
        private bool m_isDeserialized = false;

        #region IDynamicPropertyBag Members
        [Browsable(false)]
        public Dictionary<string, object> MyProperties
        {
            get { return m_properties; }
            set { m_properties = value; }
        }

        [Browsable(false)]
        public IPropertyDisplay PropertyDisplayManager
        {
            get { return m_propertyDisplayManager; }
            set { m_propertyDisplayManager = value; }
        }
        #endregion

        /// <summary>
        /// Starts with empty dictionaries; the manager is also handed to every category bag this
        /// instance creates in AddProperty.
        /// </summary>
        public DynamicPropertyBag(IPropertyDisplay manager)
        {
            m_propertyDisplayManager = manager;
        }

        //clone-like constructor;
        //note that instances of IPlugin are not copied into the new bag
        public DynamicPropertyBag(DynamicPropertyBag original, IPropertyDisplay manager)
        {
            // Builds a separate copy: child bags are copied recursively with the new manager,
            // ICloneable values are cloned, and other values are shared by reference. IPlugin
            // values are left out, so their keys do not exist in the copy at all.
            m_properties = new Dictionary<string, object>();
            foreach (string key in original.m_properties.Keys)
            {
                // Child bags are tested before IPlugin, so a bag is always copied recursively.
                DynamicPropertyBag childBag = original.m_properties[key] as DynamicPropertyBag;
                if (childBag != null)
                {
                    m_properties[key] = new DynamicPropertyBag(childBag, manager);
                }
                else
                {
                    object propertyToCopy = original.m_properties[key];
                    //do NOT copy instances of IPlugin
                    if (!(propertyToCopy is IPlugin))
                    {
                        //deep-clone anything implements ICloneable
                        if (propertyToCopy is ICloneable)
                        {
                            m_properties[key] = ((ICloneable)original.m_properties[key]).Clone();
                        }//otherwise, direct copy just duplicate the object references (if any)
                        else
                        {
                            m_properties[key] = original.m_properties[key];
                        }
                    }
                }
            }

            // A new dictionary is built so later renames or removals in either bag do not change
            // the other bag's category map.
            m_dictValueToCategory = new Dictionary<string, string>(original.m_dictValueToCategory);
            m_propertyDisplayManager = manager;
        }

        public DynamicPropertyBag(SerializationInfo info, StreamingContext context)
        {
            // If a SerializationException is caught it is only traced, and the fields keep what
            // they held at that moment, starting from the empty dictionaries of the field
            // initializers; the display manager stays null after deserialization.
            try
            {
                int version = info.GetInt32(SERIALIZATION_IDENTIFIER);

                if (version == SERIALIZATION_VERSION)
                {
                    // The key names must match those written in GetObjectData. These dictionaries
                    // become readable only after OnDeserialization has run on them.
                    m_properties = (Dictionary<string, object>)
                        info.GetValue("DynamicPropertyBagProp1", typeof(Dictionary<string, object>));
                    m_dictValueToCategory = (Dictionary<string, string>)
                        info.GetValue("DynamicPropertyBagProp3", typeof(Dictionary<string, string>));
                }
                else
                {
                    throw new UnsupportedObjectVersionException(this.GetType(), version);
                }
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Takes a snapshot for a later HandleRollback, discarding any earlier one first, which
        /// disposes its cloned values. Child bags are not copied: each takes its own snapshot and
        /// the same instance is stored here, so a parent's rollback hands the rollback on to the
        /// child.
        /// </summary>
        public void CloneProperties()
        {
            CleanupClonedProperties();
            m_propertiesCloned = new Dictionary<string, object>();

            foreach (string key in m_properties.Keys)
            {
                object existingObj = m_properties[key];

                if (existingObj is DynamicPropertyBag)
                {
                    DynamicPropertyBag bag = existingObj as DynamicPropertyBag;
                    bag.CloneProperties();
                    m_propertiesCloned.Add(key, bag);
                }
                else if(existingObj is IPlugin)
                {
                    // IPlugin values are kept by reference and are never cloned or disposed.
                    m_propertiesCloned.Add(key, existingObj);
                }
                else if (existingObj is ICloneable)
                {
                    // Only ICloneable values get a separate copy, and these copies are what
                    // CleanupClonedProperties disposes.
                    m_propertiesCloned.Add(key, ((ICloneable)existingObj).Clone());
                }
                else
                {
                    // Other values are shared between the live dictionary and the snapshot, so
                    // changes made to such an object in place are not undone by a rollback.
                    m_propertiesCloned.Add(key, existingObj);
                }
            }

            // The category map holds only strings, so a key-by-key copy is a full snapshot of it.
            m_dictValueToCategoryCloned = new Dictionary<string, string>();
            foreach (string key in m_dictValueToCategory.Keys)
            {
                m_dictValueToCategoryCloned.Add(key, m_dictValueToCategory[key]);
            }
        }

        /// <summary>
        /// Ends a change started with CloneProperties. With false, the live values are kept and the
        /// snapshot is disposed. With true, the live values are disposed and cleared, then the
        /// snapshot entries are moved back; without a prior snapshot, this leaves both dictionaries
        /// empty.
        /// </summary>
        public void HandleRollback(bool doRollback)
        {
            if (!doRollback)
            {
                CleanupClonedProperties();
                return;
            }

            // Must run before the restore: it clears m_properties so the Add calls below cannot
            // hit duplicate keys, and it disposes cloned live values that are about to be
            // replaced.
            CleanupPropertiesInPreparationForRollback();

            if (m_propertiesCloned != null)
            {
                foreach (string key in m_propertiesCloned.Keys)
                {
                    object existingObj = m_propertiesCloned[key];
                    // A child bag in the snapshot is the same instance as the live child just
                    // cleared above; its own HandleRollback refills it from its own snapshot
                    // before it is put back.
                    if (existingObj is IDynamicPropertyBag)
                    {
                        IDynamicPropertyBag idpb = existingObj as IDynamicPropertyBag;
                        idpb.HandleRollback(doRollback);
                        m_properties.Add(key, idpb);
                    }
                    else
                    {
                        m_properties.Add(key, existingObj);
                    }
                }

                // The snapshot is consumed, so a second rollback without a new CloneProperties
                // finds none.
                m_propertiesCloned.Clear();
                m_propertiesCloned = null;
            }

            m_dictValueToCategory.Clear();
            if (m_dictValueToCategoryCloned != null)
            {
                foreach (string key in m_dictValueToCategoryCloned.Keys)
                {
                    m_dictValueToCategory.Add(key, m_dictValueToCategoryCloned[key]);
                }
                m_dictValueToCategoryCloned.Clear();
                m_dictValueToCategoryCloned = null;
            }
        }

        /// <summary>
        /// Empties m_properties, recursing into child bags first. Values that are both IDisposable
        /// and ICloneable are disposed because the snapshot holds its own clones of those; other
        /// values may be the very objects kept in the snapshot, so they are left alone.
        /// </summary>
        public void CleanupPropertiesInPreparationForRollback()
        {
            foreach (string key in m_properties.Keys)
            {
                object existingObj = m_properties[key];
                if (existingObj is DynamicPropertyBag)
                {
                    DynamicPropertyBag bag = existingObj as DynamicPropertyBag;
                    bag.CleanupPropertiesInPreparationForRollback();
                }
                else if (!(existingObj is IPlugin)) //do NOT clean up instances of IPlugin
                {
                    if (existingObj is IDisposable && existingObj is ICloneable)
                    {
                        ((IDisposable)existingObj).Dispose();
                    }
                }
                existingObj = null;
            }
            m_properties.Clear();
        }

        /// <summary>
        /// Discards the snapshot after a commit or before a new one. The recursion reaches child
        /// bags, which are the live children themselves, so only their snapshots are dropped.
        /// Cloned IDisposable values are disposed because Clone made them for the snapshot alone.
        /// </summary>
        public void CleanupClonedProperties()
        {
            if (m_propertiesCloned != null)
            {
                foreach (string key in m_propertiesCloned.Keys)
                {
                    object clonedObj = m_propertiesCloned[key];
                    if (clonedObj is DynamicPropertyBag)
                    {
                        DynamicPropertyBag bag = clonedObj as DynamicPropertyBag;
                        bag.CleanupClonedProperties();
                    }
                    else if (!(clonedObj is IPlugin)) //do NOT clean up instances of IPlugin
                    {
                        if (clonedObj is IDisposable && clonedObj is ICloneable)
                        {
                            ((IDisposable)clonedObj).Dispose();
                        }
                    }
                    clonedObj = null;
                }

                m_propertiesCloned.Clear();
            }
            m_propertiesCloned = null;
           
            if (m_dictValueToCategoryCloned != null)
            {
                m_dictValueToCategoryCloned.Clear();
            }
            m_dictValueToCategoryCloned = null;
        }

        /// <summary>
        /// Initialization is the same as ResetAttributes.
        /// </summary>
        public void Initialize()
        {
            ResetAttributes();
        }

        /// <summary>
        /// For each key, passes null and then an ApplicableAttribute chosen by whether the value is
        /// a child bag to the display manager, then recurses into child bags so nested keys are
        /// reset too. With no display manager, only the recursion happens.
        /// </summary>
        public void ResetAttributes()
        {
            foreach (string key in m_properties.Keys)
            {
                bool isDynamicPropertyBag = m_properties[key] is DynamicPropertyBag;

                if (m_propertyDisplayManager != null)
                {
                    m_propertyDisplayManager.SetAttribute(key, null);
                    m_propertyDisplayManager.SetAttribute(key, ApplicableAttribute.GetInstance(isDynamicPropertyBag));
                }

                if (isDynamicPropertyBag)
                {
                    ((DynamicPropertyBag)m_properties[key]).ResetAttributes();
                }
            }
        }

        /// <summary>
        /// True for a top-level key, including a category name, or for a name listed in the
        /// category map.
        /// </summary>
        public bool HasProperty(string name)
        {
            return m_properties.ContainsKey(name) || m_dictValueToCategory.ContainsKey(name);
        }

        public object GetProperty(string name)
        {
            if (!HasProperty(name))
            {
                return null;
            }

            object value = null;

            // A top-level key wins over a categorized name with the same text; categorized names
            // are read from their category bag.
            if (m_properties.ContainsKey(name))
            {
                value = m_properties[name];
            }
            else if(m_dictValueToCategory.ContainsKey(name)) 
            {
                value = ((DynamicPropertyBag)m_properties[m_dictValueToCategory[name]]).GetProperty(name);
            }
            
            return value;
        }

        /// <summary>
        /// Reads from the snapshot rather than the live values. The name must still exist live,
        /// because HasProperty checks the live dictionaries, and null is returned when no snapshot
        /// exists.
        /// </summary>
        public object GetClonedProperty(string name) 
        {
            if (!HasProperty(name))
            {
                return null;
            }

            if (m_propertiesCloned == null ||
                m_dictValueToCategoryCloned == null)
            {
                return null;
            }

            object value = null;

            if (m_propertiesCloned.ContainsKey(name))
            {
                value = m_propertiesCloned[name];
            }
            else if (m_dictValueToCategoryCloned.ContainsKey(name))
            {
                // The category bag in the snapshot is the live child instance, so its own snapshot
                // is consulted.
                value = ((DynamicPropertyBag) m_propertiesCloned[m_dictValueToCategoryCloned[name]]).GetClonedProperty(name);
            }

            return value;
        }

        public Type GetPropertyType(string name)
        {
            // Null both for an unknown name and for a name whose value is null.
            Type getType = null;
            if (HasProperty(name))
            {
                object value = GetProperty(name);
                if (value != null)
                {
                    getType = value.GetType();
                }
            }
            return getType;
        }

        public void SetProperty(string name, object value)
        {
            // The name must already exist; new names go through AddProperty.
            if(!HasProperty(name))
            {
                throw new ArgumentException("Invalid dynamic property key: " + name);
            }

            // When the current value is not null, the new value's runtime type must equal it
            // exactly: replacing Int32 5 with Int64 6 throws, and so does a subclass of the
            // current type. A null current value accepts any type.
            if (GetPropertyType(name) != null)
            {
                if (value.GetType() != GetPropertyType(name))
                {
                    throw new ArgumentException("Inconsistent types: " + name);
                }
            }

            if(m_properties.ContainsKey(name))
            {
                m_properties[name] = value;
            }
            else if (m_dictValueToCategory.ContainsKey(name))
            {
                ((DynamicPropertyBag)m_properties[m_dictValueToCategory[name]]).SetProperty(name, value);
            }
        }

        /// <summary>
        /// Removes a top-level entry, or forwards to the category bag and drops the name from the
        /// category map only when that bag reports success. Returns false for an unknown name.
        /// </summary>
        public bool RemoveDeprecatedProperty(string deprecatedPropertyName)
        {
            bool result = false;
            if (m_properties.ContainsKey(deprecatedPropertyName))
            {
                result = m_properties.Remove(deprecatedPropertyName);
            }
            else if (m_dictValueToCategory.ContainsKey(deprecatedPropertyName))
            {
                string category = m_dictValueToCategory[deprecatedPropertyName];
                IDynamicPropertyBag thisCategorized = m_properties[category] as IDynamicPropertyBag;
                if (thisCategorized != null)
                {
                    result = thisCategorized.RemoveDeprecatedProperty(deprecatedPropertyName);
                    if (result)
                    {
                        m_dictValueToCategory.Remove(deprecatedPropertyName);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Renames a top-level entry, or forwards to the category bag and updates the category map
        /// only on success. The new name must not already be a key, since Dictionary.Add throws on
        /// duplicates.
        /// </summary>
        public bool RenameProperty(string oldPropertyName, string newPropertyName)
        {
            bool result = false;
            if (m_properties.ContainsKey(oldPropertyName))
            {
                object property = m_properties[oldPropertyName];
                m_properties.Remove(oldPropertyName);
                m_properties.Add(newPropertyName, property);
                result = true;
            }
            else if (m_dictValueToCategory.ContainsKey(oldPropertyName))
            {
                string category = m_dictValueToCategory[oldPropertyName];
                IDynamicPropertyBag thisCategorized = m_properties[category] as IDynamicPropertyBag;
                if (thisCategorized != null)
                {
                    result = thisCategorized.RenameProperty(oldPropertyName, newPropertyName);
                    if (result)
                    {
                        m_dictValueToCategory.Remove(oldPropertyName);
                        m_dictValueToCategory.Add(newPropertyName, category);
                    }
                }
            }
            return result;
        }

        public void AddProperty(string name, object value)
        {
            // Adding an existing name is ignored, so the first value stays; SetProperty changes
            // it.
            if (m_properties.ContainsKey(name))
            {
                return;
            }

            m_properties[name] = value;
        }

        /// <summary>
        /// Puts the value into the child bag for categoryName, creating that bag with this bag's
        /// display manager if needed. Example: AddProperty("Speed", 5, "Motion") on an empty bag
        /// adds key Motion holding a new bag with Speed = 5, and maps Speed to Motion.
        /// </summary>
        public void AddProperty(string name, object value, string categoryName) 
        {
            DynamicPropertyBag bag;
            
            if (m_properties.ContainsKey(categoryName))
            {
                object potentiallyBag = m_properties[categoryName];
                if (potentiallyBag is DynamicPropertyBag)
                {
                    bag = (DynamicPropertyBag) potentiallyBag;
                }
                else
                {
                    // A name already used by a plain value cannot become a category.
                    throw new Exception("Category key shares property key.");
                }
            }
            else
            {
                bag = new DynamicPropertyBag(m_propertyDisplayManager);
            }

            bag.AddProperty(name, value);
            if (!m_properties.ContainsKey(categoryName))
            {
                // A new bag is stored only after the value is in it; an existing bag is already in
                // place.
                AddProperty(categoryName, bag);
            }
            // An existing mapping is kept, so a name already mapped to one category keeps pointing
            // there.
            if (!m_dictValueToCategory.ContainsKey(name))
            {
                m_dictValueToCategory.Add(name, categoryName);
            }
        }

        /// <summary>
        ///  Return a complete list of name/value pairs for all properties
        /// </summary>
        /// <returns>returns a collection of KeyValuePairs(key=property name, Value=object)</returns>
        public List<KeyValuePair<string, Object>> GetAllNameValuePairs()
        {
            // Flattens the tree: child bags are replaced by their contents, so category names
            // never appear. Example: {A = 1, Motion = {Speed = 5}} gives (A, 1) and (Speed, 5).
            List<KeyValuePair<string, Object>> lkvp = new List<KeyValuePair<string, object>>();
            foreach (KeyValuePair<string, Object> kvp in this.MyProperties)
            {
                if (kvp.Value is DynamicPropertyBag)
                {
                    lkvp.AddRange(((DynamicPropertyBag)kvp.Value).GetAllNameValuePairs());
                }
                else
                {
                    lkvp.Add(kvp);
                }                
            }
            return lkvp;
        }

        /// <summary>
        ///  Return a complete list of name/value pairs for a given "category"
        /// </summary>
        /// <returns>returns a collection of KeyValuePairs(key=property name, Value=object)</returns>
        public List<KeyValuePair<string, Object>> GetAllNameValuePairsByCategory(string CategoryName)
        {
            // Only top-level bags match, by exact key; an unknown category, or a plain value with
            // that name, gives an empty list.
            List<KeyValuePair<string, Object>> lkvp = new List<KeyValuePair<string, object>>();
            foreach (KeyValuePair<string, Object> kvp in this.MyProperties)
            {
                if (kvp.Value is DynamicPropertyBag && kvp.Key.ToString()==CategoryName)
                {
                    lkvp.AddRange(((DynamicPropertyBag)kvp.Value).GetAllNameValuePairs());
                }
            }
            return lkvp;
        }

        public void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Initialize(this, info);
            // The version is written before the data so the deserialization constructor can reject
            // other versions; both data keys must match the ones it reads.
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

            info.AddValue("DynamicPropertyBagProp1", m_properties);
            info.AddValue("DynamicPropertyBagProp3", m_dictValueToCategory);
        }

        /// <summary>
        /// The purpose for IDeserializationCallback.OnDeserialization
        /// </summary>
        public virtual void OnDeserialization(Object sender)
        {
            if (!m_isDeserialized)
            {
                // Dictionaries restored through ISerializable hold their entries only after their
                // own OnDeserialization runs, so it is called here before m_properties is read.
                m_properties.OnDeserialization(sender);
                m_dictValueToCategory.OnDeserialization(sender);

                // Keys are copied to an array first because removing entries while enumerating
                // Keys would throw.
                string[] keys = new string[m_properties.Count];
                m_properties.Keys.CopyTo(keys, 0);
                foreach (string key in keys)
                {
                    object value = m_properties[key];

                    DynamicPropertyBag bag = value as DynamicPropertyBag;
                    if (bag != null)
                    {
                        bag.OnDeserialization(sender);
                    }

                    // Entries holding an IMissingPlugin are dropped from the restored bag.
                    IMissingPlugin plug = value as IMissingPlugin;
                    if (plug != null)
                    {
                        m_properties.Remove(key);
                    }
                }

                m_isDeserialized = true;
            }
        }
    }
}
