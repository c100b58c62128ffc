/*
 * Orders property descriptors by the DisplayOrder of the first DisplayOrderAttribute each one
 * carries, and SimpleConverter.GetListProperties passes it to PropertyDescriptorCollection.Sort to
 * arrange list-item entries. A descriptor without that attribute counts as int.MaxValue, so it
 * sorts after every ordered one, and two unordered descriptors compare equal.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace TorteMex.PPS.Core
{
    class DescriptorComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            // Both arguments must be PropertyDescriptor instances; anything else throws
            // InvalidCastException here.
            PropertyDescriptor descriptor1 = (PropertyDescriptor)x;
            PropertyDescriptor descriptor2 = (PropertyDescriptor)y;

            // Get the display order from the attributes
            int displayOrder1 = int.MaxValue, displayOrder2 = int.MaxValue;
            foreach (Attribute attr in descriptor1.Attributes)
            {
                if (attr is TorteMex.PPS.Core.DisplayOrderAttribute)
                {
                    displayOrder1 = ((DisplayOrderAttribute)attr).DisplayOrder;  
                    break;
                }
            }
            foreach (Attribute attr in descriptor2.Attributes)
            {
                if (attr is TorteMex.PPS.Core.DisplayOrderAttribute)
                {
                    displayOrder2 = ((DisplayOrderAttribute)attr).DisplayOrder;  
                    break;
                }
            }

            // Compare the display order values to determine what property is supposed to come first
            return displayOrder1 - displayOrder2;
        }

        #endregion
    }
}
