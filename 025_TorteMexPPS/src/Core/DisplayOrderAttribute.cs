/*
 * Attribute for properties and classes that gives a display position. The number is passed to the
 * PropertyDisplayOrder base and read back through DisplayOrder from the base's SortedIndex;
 * GetInstance builds one from a number.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class DisplayOrderAttribute : TorteMex.PPS.Plugin.SPG.PropertyDisplayOrder, IDisplayOrderAttribute
    {
        public DisplayOrderAttribute()
        {
        }

        public DisplayOrderAttribute(int displayOrder)
            : base(displayOrder)
        {
        }

        public int DisplayOrder
        {
            get { return SortedIndex; }
        }

        public static DisplayOrderAttribute GetInstance(int displayOrder)
        {
            return new DisplayOrderAttribute(displayOrder);
        }
    }
}
