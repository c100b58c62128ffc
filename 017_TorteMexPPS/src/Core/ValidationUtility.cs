using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
   #region DescriptorComparer

   /// <summary>
   /// Orders descriptors ascending by the first concrete DisplayOrderAttribute. A descriptor
   /// without one counts as Int32.MaxValue.
   /// </summary>
   internal class DescriptorComparer : System.Collections.IComparer
   {
      public int Compare(object x, object y)
      {
         PropertyDescriptor d1 = (PropertyDescriptor)x;
         PropertyDescriptor d2 = (PropertyDescriptor)y;

         int d1Order = Int32.MaxValue;
         int d2Order = Int32.MaxValue;

         foreach (Attribute attr in d1.Attributes)
         {
            if (attr is DisplayOrderAttribute)
            {
               d1Order = ((DisplayOrderAttribute)attr).DisplayOrder;
               break;
            }
         }

         foreach (Attribute attr in d2.Attributes)
         {
            if (attr is DisplayOrderAttribute)
            {
               d2Order = ((DisplayOrderAttribute)attr).DisplayOrder;
               break;
            }
         }

         return d1Order - d2Order;
      }
   }

   #endregion

   #region DynamicPropertyDescriptor

   /// <summary>
   /// Wraps a descriptor so attributes can be replaced or added after creation, and routes SetValue
   /// through validation.
   /// </summary>
   public class DynamicPropertyDescriptor : PropertyDescriptor
   {
      #region CONSTUCTOR
      public DynamicPropertyDescriptor(PropertyDescriptor baseDescriptor)
         : base(baseDescriptor)
      {
         m_baseDescriptor = baseDescriptor;
         m_enabled = baseDescriptor.IsReadOnly;
      }

      /// <summary>
      /// Only the first constructor sets the wrapped descriptor that the overrides below call into.
      /// </summary>
      public DynamicPropertyDescriptor(string name, Attribute[] attributes)
         : base(name, attributes)
      {
      }
      #endregion

      #region MORE_CUSTOM_INTERFACE

      /// <summary>
      /// Looks for a specific attribute <paramref name="attributeType"/> in the list 
      /// for this property. If not found it returns a null object reference.
      /// </summary>
      /// <param name="attributeType">The attribute type that we are searching for.</param>
      /// <returns>Returns the attribute object that matches the type or a null object if no match exists.</returns>
      public Attribute GetAttribute(Type attributeType)
      {
         // Itterate through all of the attributes
         // to find a match
         for (int count = 0; count < AttributeArray.Length; ++count)
         {
            // The match is by exact type, so attributes of derived types do not match.
            if (AttributeArray[count].GetType() == attributeType)
            {
               return AttributeArray[count];
            }
         }
         return null;  // did not find a match
      }

      /// <summary>
      /// Sets an atribute value in the attributes list.  The attribute is found by comparing
      /// the attributes type against the passed in attribute's type.  If a match is found then
      /// the item in the list is replaced with the new attribute.  If an item is not found in 
      /// the list then the object is appended to the end of the list.
      /// </summary>
      /// <param name="attribute">The instance of the new attribute.</param>
      public void SetAttribute(Attribute attribute)
      {
         // if we don't have a valid attribute just return
         if (attribute == null)
            return;

         bool replacedItem = false;

         // Look through the list of attributes and try
         // and replace old ones
         for (int count = 0; count < AttributeArray.Length; ++count)
         {
            // The match is by exact type, and every entry of that type is replaced because the
            // loop does not stop at the first.
            if (AttributeArray[count].GetType() == attribute.GetType())
            {
               AttributeArray[count] = attribute;
               replacedItem = true;
            }
         }

         // If we did not replace an attribute, then append
         // it to the end of the list.
         if (replacedItem == false)
         {
            // Create a new list that is one larger.
            Attribute[] newAttributeList;
            newAttributeList = new Attribute[AttributeArray.Length + 1];

            // Copy the old items into the new list
            AttributeArray.CopyTo(newAttributeList, 0);

            // Fill in the last value with the new attribute
            newAttributeList[AttributeArray.Length] = attribute;

            // Replace the attribute list
            AttributeArray = newAttributeList;
         }
      }

      #endregion

      #region BASE_OVERRIDES

      private PropertyDescriptor m_baseDescriptor;
      private bool m_enabled = false;

      public override bool CanResetValue(object component)
      {
         return m_baseDescriptor.CanResetValue(component);
      }

      public override Type ComponentType
      {
         get
         {
            return m_baseDescriptor.ComponentType;
         }
      }

      public override object GetValue(object component)
      {
         // A string component is returned as is rather than read through the wrapped descriptor.
         return (component is string) ? component : m_baseDescriptor.GetValue(component);
      }

      public override bool IsReadOnly
      {
         get
         {
            // Read-only state comes only from the first IDisplayEnabledAttribute. Without one, the
            // property is editable whatever the wrapped descriptor says.
            bool retval = false;
            foreach (Attribute attr in Attributes)
            {
               if (attr is IDisplayEnabledAttribute)
               {
                  retval = !((IDisplayEnabledAttribute)attr).DisplayEnabled;
                  break;
               }
            }
            return retval;
         }
      }

      public override Type PropertyType
      {
         get
         {
            return m_baseDescriptor.PropertyType;
         }
      }

      public override void ResetValue(object component)
      {
         m_baseDescriptor.ResetValue(component);
      }

      public override void SetValue(object component, object value)
      {
         string message;
         Contracts.ValidatorNotificationType type;
         // The value is written only if validation passes. On failure, an ErrorProvider
         // notification on an INotifier component sends the message to that component without
         // throwing. Every other failure throws with the message.
         if (ValidatorAttribute.ValidateProperty(component, Name, value, out message, out type))
            m_baseDescriptor.SetValue(component, value);
         else
            if (type == Contracts.ValidatorNotificationType.ErrorProvider && component is INotifier)
               ((INotifier)component).Notify(message, "");
            else
               throw new Exception(message);
      }

      public override bool ShouldSerializeValue(object component)
      {
         return m_baseDescriptor.ShouldSerializeValue(component);
      }
      #endregion
   }
   #endregion
}
