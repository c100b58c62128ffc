using System;
using TorteMex.PPS.SPG.Core;
using TorteMex.PPS.Core.Contracts;
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.SPG
{
    /// <summary>
    /// Category attribute that adds a SortOrder property to allow categories to be sorted in a specific order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CategoryDisplayOrder : SortedCategoryAttribute
    {
        /// <summary>
        /// Initializes a new instance of the CategoryDisplay class with a default category and default, lowest sort order.
        /// </summary>
        public CategoryDisplayOrder() : this(int.MaxValue) { }


        /// <param name="sortOrder">Sort order.</param>
        public CategoryDisplayOrder(int sortOrder) : this(string.Empty, sortOrder) { }
        
        /// <summary>
        /// Initializes a new instance of the CategoryDisplayOrder class.
        /// </summary>
        /// <param name="category">Category.</param>
        /// <param name="sortOrder">Sort order of this category. LOWER = HIGHER on grid</param>
        public CategoryDisplayOrder(string category, int sortOrder)
            : base(category, sortOrder) { }
    }
}
