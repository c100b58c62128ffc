/*
 * Attribute giving a property's display order; the int passes to the PropertyDisplayOrder base,
 * and DisplayOrder reads it back, read-only, from the base's SortedIndex. GetInstance wraps the
 * int constructor.
 */
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG;

namespace TorteMex.PPS.Core
{
    public class DisplayOrderAttribute : PropertyDisplayOrder, IDisplayOrderAttribute
    {
        public DisplayOrderAttribute()
        {
            
        }

        public DisplayOrderAttribute(int displayOrder) : base(displayOrder)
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
