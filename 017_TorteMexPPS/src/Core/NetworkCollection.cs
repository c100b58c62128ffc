/*
 * Holds INetwork items in a CollectionBase and presents them for property editing as one property
 * per item. Through ICustomTypeDescriptor, GetProperties builds a
 * NetworkCollectionPropertyDescriptor for each index, named by its position, which reads the item
 * back through the indexer. The other descriptor methods return the default type information.
 * Custom serialization stores the inner list together with a version number that the
 * deserialization constructor checks.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Core
{
    [Serializable()]
    [TypeConverter(typeof(NetworkConverter))]
    public class NetworkCollection :
        CollectionBase, INetworkCollection, ICustomTypeDescriptor, ISerializable
    {
        /// <summary>
        /// Key for the stored version; it and the list key must match between GetObjectData and the
        /// deserialization constructor.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "NetworkConverterSerializationVersion";
        private const string SERIALIZATION_INNER_LIST = "InnerList";
        private const int SERIALIZATION_VERSION = 1;

        /// <summary>
        /// Construct a new NetworkCollection
        /// </summary>
        public NetworkCollection() { }

        /// <summary>
        /// Adds a new Network to the collection
        /// </summary>
        /// <param name="network">The Network to be added</param>
        public void Add(INetwork network)
        {
            List.Add(network);
        }

        /// <summary>
        /// Removes the given Network from the collection.
        /// </summary>
        /// <param name="network">The Network to be removed</param>
        public void Remove(INetwork network)
        {
            List.Remove(network);
        }

        /// <summary>
        /// Returns the Network associated with the given 0-based index.
        /// </summary>
        public INetwork this[int index]
        {
            // An index at or past Count returns null instead of throwing, while a negative index
            // still reaches the list and throws.
            get { return Count > index ? (INetwork)List[index] : null; }
        }

        /// <summary>
        /// Matches by Name, not by reference, so a different instance with the same name counts as
        /// present; Remove goes through the list's own equality instead.
        /// </summary>
        public bool Contains(INetwork network)
        {
            bool isExisted = false;
            foreach (INetwork ntw in List)
            {
                if (ntw.Name.Equals(network.Name))
                {
                    isExisted = true;
                    break;
                }
            }

            return isExisted;
        }

        /// <summary>
        /// Appends to the target without clearing it, and shares the same network instances.
        /// </summary>
        public void CopyTo(NetworkCollection collection)
        {
            foreach (INetwork ntw in List)
            {
                collection.Add(ntw);
            }
        }

        public INetwork[] ToArray()
        {
            INetwork[] ntwArray = new INetwork[InnerList.Count];
            InnerList.CopyTo(ntwArray);
            return ntwArray;
        }

        #region TypeDescription methods
        /// <summary>
        /// Passing true for noCustomTypeDesc makes TypeDescriptor read the class's declared
        /// metadata instead of calling back into this ICustomTypeDescriptor, which would recurse.
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Each per-network descriptor reads through the collection, so the collection owns every
        /// property.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // return the NetworkCollection
            return this;
        }

        // *** Returns the PropertyDescriptor objects of the Networks, ignoring the given attributes
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Attribute filters are ignored, so every network stays listed.
            return GetProperties();
        }

        // *** Returns the PropertyDescriptor objects of the Networks
        public PropertyDescriptorCollection GetProperties()
        {
            // Create a new collection object PropertyDescriptorCollection
            PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);

            // For each Network in the Networks array ... 
            for (int i = 0; i < List.Count; i++)
            {
                // Descriptor i is bound to index i, not to a network object, so it reflects
                // whatever sits at that index when it is read.
                NetworkCollectionPropertyDescriptor networkDesc =
                    new NetworkCollectionPropertyDescriptor(this, i);
                pds.Add(networkDesc);
            }

            // return the property descriptor collection
            return pds;
        }
        #endregion

        #region ISerializable Members
        protected NetworkCollection(SerializationInfo info, StreamingContext context)
        {
            // If a SerializationException is caught it is only traced, leaving the collection
            // empty; a stored version other than 1 raises UnsupportedObjectVersionException.
            try
            {
                int ident = info.GetInt32(SERIALIZATION_IDENTIFIER);

                if (ident == SERIALIZATION_VERSION)
                {
                    ArrayList aux = (ArrayList)
                        info.GetValue(SERIALIZATION_INNER_LIST, typeof(ArrayList));
                    // Items go straight into InnerList, so CollectionBase's insert hooks do not
                    // run.
                    this.InnerList.AddRange(aux);
                }
                else
                {
                    throw new UnsupportedObjectVersionException(this.GetType(), ident);
                }
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        public virtual void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Initialize(this, info);

            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            // The inner ArrayList is stored whole, so every network in it must itself be
            // serializable.
            info.AddValue(SERIALIZATION_INNER_LIST, this.InnerList);
        }

        #endregion
    }
}
