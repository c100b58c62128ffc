using System;
using System.ComponentModel;

using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// This is the link between a NetworkCollection (that has a list of Networks)
    /// and the property that is shown on the Property Sheet (as a subentry on 
    /// the "Networks" Property in the Property Sheet).
    /// </summary>
    public class NetworkCollectionPropertyDescriptor :
        PropertyDescriptor, INetworkCollectionPropertyDescriptor
    {
        private const string POUND_SIGN = "#";
        private const string NETWORK = "Network";

        /// <summary>
        /// Values are read live from the collection by index, so they reflect later changes to the
        /// list.
        /// </summary>
        private NetworkCollection collection;
        private int index = -1;

        /// <summary>
        /// Construct a new NetworkCollectionPropertyDescriptor
        /// </summary>
        /// <param name="coll">The collection that this PropertyDescriptor is associated with</param>
        /// <param name="idx">The 0-based index that this PropertyDescriptor exposes</param>
        public NetworkCollectionPropertyDescriptor(NetworkCollection coll, int idx) :
            base(POUND_SIGN + idx.ToString(), null)
        {
            this.collection = coll;
            this.index = idx;
        }

        /// <summary>
        /// Gets the collection of attributes for this member.
        /// </summary>
        public override AttributeCollection Attributes
        {
            get { return new AttributeCollection(null); }
        }

        /// <summary>
        /// When invoked in an object derived from <see cref="PropertyDescriptor">PropertyDescriptor</see>, 
        /// gets a value indicating whether resetting an object changes its value.
        /// Returns true if resetting the component changes its value; otherwise, false.
        /// </summary>
        /// <param name="component">The component to test for reset capability</param>
        /// <returns>Returns true if resetting the component changes its value; otherwise, false.</returns>
        public override bool CanResetValue(object component)
        {
            return true;
        }

        /// <summary>
        /// When invoked in an object derived from <see cref="PropertyDescriptor">PropertyDescriptor</see>, 
        /// gets the type of the component this property is bound to.
        /// </summary>
        /// <value>A <see cref="System.Type">Type</see> that represents the type of component this property is bound to. 
        /// When the <see cref="MemberDescriptor.GetValue">GetValue</see> 
        /// or <see cref="PropertyDescriptor.SetValue">SetValue</see>
        /// methods are invoked, the object specified might be an instance of this type.</value>
        public override Type ComponentType
        {
            get { return collection.GetType(); }
        }

        /// <summary>
        /// Gets the name that can be displayed in a window, such as a Properties window.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                string preset = NETWORK;

                INetwork network = collection[index];
                if (network != null)
                    preset = ((IPlugin)network.Preset).FriendlyName;

                return preset;
            }
        }

        /// <summary>
        /// Gets the description of the member, as specified in the <see cref="DescriptionAttribute">DescriptionAttribute</see>.
        /// </summary>
        public override string Description
        {
            get
            {
                INetwork network = collection[index];
                if (network != null)
                    return network.Name;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets a <see cref="TypeConverter">TypeConverter</see> to convert the property's type to and from another type.
        /// </summary>
        public override TypeConverter Converter
        {
            // The non-expanding converter stops the grid from opening network members under each
            // row.
            get { return new NetworkNoExpandConverter(); }
        }

        /// <summary>
        /// Gets the current state of the property in a component.
        /// </summary>
        /// <param name="component">The component with the property whose value you want to retrieve</param>
        /// <returns>An <see cref="Object">Object</see> that represents the value of the property
        /// for the component specified.</returns>
        public override object GetValue(object component)
        {
            return collection[index];
        }

        /// <summary>
        /// When overridden in an object derived from <see cref="PropertyDescriptor">PropertyDescriptor</see>, 
        /// gets a value indicating whether this property is read-only.
        /// Returns true if the property is read-only; 
        /// otherwise, false.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        public override string Name
        {
            get { return POUND_SIGN + index.ToString(); }
        }

        /// <summary>
        /// When overridden in an object derived from <see cref="PropertyDescriptor">PropertyDescriptor</see>, 
        /// gets the type of the property.
        /// </summary>
        /// <value>A <see cref="System.Type">Type</see> that represents the type of the property.</value>
        public override Type PropertyType
        {
            // Unlike the members above, this has no null check, so an index past the end throws
            // here.
            get { return collection[index].GetType(); }
        }

        /// <summary>
        /// When overridden in an object derived from <see cref="PropertyDescriptor">PropertyDescriptor</see>, 
        /// resets the value for this property of the component to the default value.
        /// </summary>
        /// <param name="component">The component with the property value that is to be reset to the default value</param>
        public override void ResetValue(object component)
        {
            // do nothing
        }

        /// <summary>
        /// When overridden in an object derived from <see cref="PropertyDescriptor">PropertyDescriptor</see>, 
        /// gets a value indicating whether the value of this property needs to be persisted.
        /// Returns true if the property should be persisted; 
        /// otherwise, false.
        /// </summary>
        /// <param name="component">The component with the property to be examined for persistence</param>
        /// <returns>Returns true if the property should be persisted; otherwise, false.</returns>
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        /// <summary>
        /// When overridden in an object derived from <see cref="PropertyDescriptor">PropertyDescriptor</see>, 
        /// sets the value of the component to a different value.  Networks are dynamically generated instances
        /// that cannot be changed by the user.
        /// </summary>
        /// <param name="component">The component with the property value that is to be set.</param>
        public override void SetValue(object component, object value)
        {
            // do nothing
        }
    }
}
