// Stand-in for VisualHint.SmartPropertyGrid's attributes (SortedCategoryAttribute, SortedPropertyAttribute,
// PropertyFeelAttribute, PropertyLookAttribute): the grid reads them to order categories and properties and
// to pick a property's registered feel (in-place editor) and its look (value drawing).
using System;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>Puts a property in a category and gives that category its place; an empty name keeps the
    /// property's own CategoryAttribute.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SortedCategoryAttribute : Attribute
    {
        public SortedCategoryAttribute(string category, int sortOrder)
        {
            Category = category;
            SortOrder = sortOrder;
        }

        public string Category { get; private set; }

        public int SortOrder { get; private set; }
    }

    /// <summary>Gives a property its place inside its category.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class SortedPropertyAttribute : Attribute
    {
        public SortedPropertyAttribute(int sortOrder)
        {
            SortOrder = sortOrder;
        }

        public int SortOrder { get; private set; }

        /// <summary>The place, as TorteMex.PPS's DisplayOrderAttribute reads it.</summary>
        public int SortedIndex { get { return SortOrder; } }
    }

    /// <summary>Names the feel (registered with PropertyGrid.RegisterFeel) that edits the property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyFeelAttribute : Attribute
    {
        public PropertyFeelAttribute(string feelName)
        {
            PropertyFeelName = feelName;
        }

        public string PropertyFeelName { get; private set; }
    }

    /// <summary>Names the PropertyLook type that draws the property's value.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyLookAttribute : Attribute
    {
        public PropertyLookAttribute(Type lookType)
        {
            LookType = lookType;
        }

        public Type LookType { get; private set; }
    }
}
