// Stand-in for VisualHint.SmartPropertyGrid's Property and PropertyEnumerator: one row of the grid (a
// category or a property of the selected objects, with its child rows) and a cursor over the rows, either
// over all of them (PropertyGrid.FirstProperty) or over the displayed ones (FirstDisplayedProperty).
using System;
using System.Collections.Generic;

namespace VisualHint.SmartPropertyGrid
{
    public class Property
    {
        internal Property(PropertyGrid grid, Property parent, string name, string displayName, PropertyValue value)
        {
            ParentGrid = grid;
            Parent = parent;
            Name = name;
            DisplayName = displayName;
            Value = value;
            Children = new List<Property>();
            Visible = true;
            if (value != null)
            {
                value.OwnerProperty = this;
            }
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>The property's value; null for a category row.</summary>
        public PropertyValue Value { get; private set; }

        public PropertyGrid ParentGrid { get; private set; }

        public bool Expanded { get; internal set; }

        public PropertyLook Look
        {
            get { return Value == null ? null : Value.Look; }
            set { Value.Look = value; }
        }

        internal Property Parent { get; private set; }

        internal List<Property> Children { get; private set; }

        internal bool Visible { get; set; }

        internal int SortOrder { get; set; }

        internal int Depth
        {
            get { return Parent == null ? 0 : Parent.Depth + 1; }
        }
    }

    public class PropertyEnumerator : ICloneable
    {
        private readonly PropertyGrid mGrid;
        private readonly bool mDisplayedOnly;
        private Property mNode;

        internal PropertyEnumerator(PropertyGrid grid, Property node, bool displayedOnly)
        {
            mGrid = grid;
            mNode = node;
            mDisplayedOnly = displayedOnly;
        }

        /// <summary>The row this enumerator stands on; null at the right bound.</summary>
        public Property Property
        {
            get { return mNode; }
        }

        /// <summary>The end marker: an enumerator that stands on no row.</summary>
        public PropertyEnumerator RightBound
        {
            get { return new PropertyEnumerator(mGrid, null, mDisplayedOnly); }
        }

        /// <summary>The first child row, or the right bound when there is none.</summary>
        public PropertyEnumerator Children
        {
            get { return new PropertyEnumerator(mGrid, mNode == null ? null : First(mNode.Children, mDisplayedOnly), mDisplayedOnly); }
        }

        public bool HasParent
        {
            get { return mNode != null && mNode.Parent != null; }
        }

        public PropertyEnumerator Parent
        {
            get { return new PropertyEnumerator(mGrid, mNode == null ? null : mNode.Parent, mDisplayedOnly); }
        }

        /// <summary>Moves to the next row in depth-first order (the displayed order skips hidden rows and the
        /// children of collapsed ones) and returns this enumerator.</summary>
        public PropertyEnumerator MoveNext()
        {
            mNode = Next(mNode, mDisplayedOnly);
            return this;
        }

        public object Clone()
        {
            return new PropertyEnumerator(mGrid, mNode, mDisplayedOnly);
        }

        public override bool Equals(object obj)
        {
            PropertyEnumerator other = obj as PropertyEnumerator;
            return other != null && ReferenceEquals(other.mNode, mNode);
        }

        public override int GetHashCode()
        {
            return mNode == null ? 0 : mNode.GetHashCode();
        }

        public static bool operator ==(PropertyEnumerator a, PropertyEnumerator b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(PropertyEnumerator a, PropertyEnumerator b)
        {
            return !(a == b);
        }

        internal static Property First(List<Property> nodes, bool displayedOnly)
        {
            return nodes.Find(n => !displayedOnly || n.Visible);
        }

        internal static Property Next(Property node, bool displayedOnly)
        {
            if (node == null)
            {
                return null;
            }

            if (!displayedOnly || node.Expanded)
            {
                Property child = First(node.Children, displayedOnly);
                if (child != null)
                {
                    return child;
                }
            }

            for (Property current = node; current != null; current = current.Parent)
            {
                List<Property> siblings = current.Parent == null ? current.ParentGrid.Roots : current.Parent.Children;
                for (int i = siblings.IndexOf(current) + 1; i < siblings.Count; i++)
                {
                    if (!displayedOnly || siblings[i].Visible)
                    {
                        return siblings[i];
                    }
                }
            }
            return null;
        }
    }
}
