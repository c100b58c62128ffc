// Stand-in for VisualHint.SmartPropertyGrid's PropertyGrid control: a small WinForms property grid of its own.
// It lists the browsable properties of the selected objects by category (ordered by the Sorted* attributes),
// expands the ones whose TypeConverter has child properties, draws each value with its look, and edits the
// selected one with the in-place control of its feel (a feel registered by name, named by PropertyFeelAttribute,
// a list of the TypeConverter's standard values, else a text box). Values are written back through PropertyValue,
// and what the converter or the setter refuses is reported by the ValueValidation event. Under the rows an optional
// comments area shows the selected property's description.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid.PropertyEditor;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// Setting SelectedObjects rebuilds the whole row tree: Build groups the common properties
    /// under category rows, sorts them, then raises PropertyCreated for every row when a handler is
    /// attached. The displayed rows are not cached; layout, painting, hit tests and arrow keys each
    /// walk the displayed enumerator again. Only one in-place control is open at a time. Select
    /// commits it first and, under KeepFocus, leaves the selection unchanged when the commit
    /// reports an error code. CommitText converts the text, writes it, raises ValueValidation and,
    /// on success, NotifyPropertyChanged, which may rebuild every row through RefreshProperties.
    /// </summary>
    public class PropertyGrid : UserControl, System.ComponentModel.ISupportInitialize
    {
        public enum ValueNotValidBehaviorModes
        {
            IgnoreAndRestore,
            KeepFocus
        }

        [Flags]
        public enum EllipsisModes
        {
            None = 0,
            EllipsisOnLabels = 1,
            EllipsisOnValues = 2
        }

        public delegate void SelectedObjectChangedEventHandler(object sender, SelectedObjectChangedEventArgs e);
        public delegate void SelectedObjectChangingEventHandler(object sender, EventArgs e);
        public delegate void PropertyCreatedEventHandler(object sender, PropertyCreatedEventArgs e);
        public delegate void PropertySelectedEventHandler(object sender, PropertySelectedEventArgs e);
        public delegate void InPlaceCtrlCreatedEventHandler(object sender, InPlaceCtrlCreatedEventArgs e);
        public delegate void ValueValidationEventHandler(object sender, ValueValidationEventArgs e);
        public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);

        public event SelectedObjectChangedEventHandler SelectedObjectChanged;
        public event SelectedObjectChangingEventHandler SelectedObjectChanging;
        public event PropertyCreatedEventHandler PropertyCreated;
        public event PropertySelectedEventHandler PropertySelected;
        public event InPlaceCtrlCreatedEventHandler InPlaceCtrlCreated;
        public event ValueValidationEventHandler ValueValidation;
        public event PropertyChangedEventHandler PropertyChanged;

        private const int Indent = 16;
        private const int MaxDepth = 6;

        private readonly Dictionary<string, PropertyFeel> mFeels = new Dictionary<string, PropertyFeel>();
        private readonly PropertyFeel mTextboxFeel;
        private readonly PropertyFeel mButtonFeel;
        private readonly PropertyFeel mListFeel;
        private readonly ToolTip mValueTip = new ToolTip();
        private object[] mSelectedObjects = new object[0];
        private Property mSelected;
        private PropertyFeel mActiveFeel;
        private Control mInPlaceCtrl;
        private int mUpdateCount;
        private int mCommitDepth;
        private bool mClosingControl;
        private string mShownTip;

        public PropertyGrid()
        {
            Roots = new List<Property>();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            AutoScroll = true;
            GlobalTextMargin = 3;
            CommentsHeight = 60;
            PropertyLabelBackColor = SystemColors.Window;
            PropertyValueBackColor = SystemColors.Window;
            EllipsisMode = EllipsisModes.EllipsisOnValues;
            // An invalid value stays in its editor (with the validation warning) until the user corrects it.
            ValueNotValidBehaviorMode = ValueNotValidBehaviorModes.KeepFocus;
            mTextboxFeel = new PropertyTextboxFeel(this);
            mButtonFeel = new PropertyButtonFeel(this);
            mListFeel = new PropertyListFeel(this);
            RegisterFeel("checkbox", new PropertyCheckboxFeel(this));
        }

        internal List<Property> Roots { get; private set; }

        public int GlobalTextMargin { get; set; }

        public EllipsisModes EllipsisMode { get; set; }

        public ValueNotValidBehaviorModes ValueNotValidBehaviorMode { get; set; }

        public bool CommentsVisibility { get; set; }

        public int CommentsHeight { get; set; }

        /// <summary>Values hold no hyperlinks here; the setting is kept only.</summary>
        public bool NeedsControlKeyForHyperlinks { get; set; }

        public Color PropertyLabelBackColor { get; set; }

        public Color PropertyValueBackColor { get; set; }

        public bool IsInsideRefreshProperties { get; private set; }

        public bool IsInsideCommitChangesRecursion
        {
            get { return mCommitDepth > 1; }
        }

        /// <summary>The in-place control shown for the selected property, or null.</summary>
        public Control InPlaceControl
        {
            get { return mInPlaceCtrl; }
        }

        public void RegisterFeel(string name, PropertyFeel feel)
        {
            mFeels[name] = feel;
        }

        public object SelectedObject
        {
            get { return mSelectedObjects.Length == 0 ? null : mSelectedObjects[0]; }
            set { SelectedObjects = value == null ? new object[0] : new object[] { value }; }
        }

        public object[] SelectedObjects
        {
            get { return mSelectedObjects; }
            set
            {
                if (SelectedObjectChanging != null)
                {
                    SelectedObjectChanging(this, EventArgs.Empty);
                }
                CloseInPlaceControl();
                mSelected = null;
                mSelectedObjects = (value ?? new object[0]).Where(o => o != null).ToArray();
                Build();
                if (SelectedObjectChanged != null)
                {
                    SelectedObjectChanged(this, new SelectedObjectChangedEventArgs());
                }
                UpdateLayout();
            }
        }

        /// <summary>Enumerates all rows, hidden and collapsed ones included.</summary>
        public PropertyEnumerator FirstProperty
        {
            get { return new PropertyEnumerator(this, PropertyEnumerator.First(Roots, false), false); }
        }

        /// <summary>Enumerates the rows shown.</summary>
        public PropertyEnumerator FirstDisplayedProperty
        {
            get { return new PropertyEnumerator(this, PropertyEnumerator.First(Roots, true), true); }
        }

        public PropertyEnumerator SelectedPropertyEnumerator
        {
            get { return new PropertyEnumerator(this, mSelected, true); }
        }

        /// <summary>A form's designer code brackets the grid's settings (030's DataVoiceForm); nothing waits for their end.</summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Reads the selected objects' properties again (as a new selection of the same objects).</summary>
        public void RefreshProperties()
        {
            IsInsideRefreshProperties = true;
            try
            {
                SelectedObjects = mSelectedObjects;
            }
            finally
            {
                IsInsideRefreshProperties = false;
            }
        }

        public void ExpandProperty(PropertyEnumerator propEnum, bool expand)
        {
            if (propEnum.Property != null)
            {
                propEnum.Property.Expanded = expand;
                UpdateLayout();
            }
        }

        public void ShowProperty(PropertyEnumerator propEnum, bool show)
        {
            if (propEnum.Property != null)
            {
                propEnum.Property.Visible = show;
                UpdateLayout();
            }
        }

        public void SelectProperty(PropertyEnumerator propEnum)
        {
            Select(propEnum.Property);
        }

        public void BeginUpdate()
        {
            mUpdateCount++;
        }

        public void EndUpdate()
        {
            if (mUpdateCount > 0 && --mUpdateCount == 0)
            {
                Invalidate();
            }
        }

        public Rectangle TransformRectIfRTL(Rectangle rect)
        {
            if (RightToLeft == RightToLeft.Yes)
            {
                rect.X = ClientSize.Width - rect.Right;
            }
            return rect;
        }

        public void NotifyBeginCommitChanges(CommitChangesEventArgs e)
        {
            mCommitDepth++;
        }

        public void NotifyEndCommitChanges(CommitChangesEventArgs e)
        {
            mCommitDepth--;
        }

        public void NotifyValueValidation(ValueValidationEventArgs e)
        {
            if (ValueValidation != null)
            {
                ValueValidation(this, e);
            }
        }

        public void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            Property property = e.PropertyEnum.Property;
            if (property != null && property.Value != null)
            {
                // The new value may have other child properties.
                AddChildren(property, property.Value);
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
            // A new value of a property marked RefreshProperties.All has the rows read again: it may have changed the
            // others (the plug-ins' rules enable or disable them in their descriptors).
            if (property != null && property.Value != null && !Equals(property.Value.PreviousValue, property.Value.GetValue())
                && RefreshPropertiesAttribute.All.Equals(property.Value.PropertyDescriptor.Attributes[typeof(RefreshPropertiesAttribute)]))
            {
                RefreshProperties();
            }
            UpdateLayout();
        }

        internal void OnInPlaceCtrlCreated(InPlaceCtrlCreatedEventArgs e)
        {
            if (InPlaceCtrlCreated != null)
            {
                InPlaceCtrlCreated(this, e);
            }
        }

        /// <summary>Converts an in-place control's text and writes it to the property, reporting the result by
        /// the ValueValidation event.</summary>
        internal PropertyValue.ValueValidationResult CommitText(PropertyEnumerator propEnum, string text)
        {
            PropertyValue value = propEnum.Property.Value;
            object newValue;
            try
            {
                newValue = value.ConvertDisplayedStringToValue(text);
            }
            catch (Exception ex)
            {
                NotifyValueValidation(new ValueValidationEventArgs(propEnum, propEnum, text, PropertyValue.ValueValidationResult.TypeConverterFailed, ex));
                return PropertyValue.ValueValidationResult.TypeConverterFailed;
            }

            PropertyEnumerator invalidPropEnum;
            value.PreviousValue = value.GetValue();
            PropertyValue.ValueValidationResult result = value.SetValueFromInPlaceCtrl(ref newValue, out invalidPropEnum, null);
            NotifyValueValidation(new ValueValidationEventArgs(propEnum, invalidPropEnum, newValue, result, value.LastExceptionByClient));
            if (result == PropertyValue.ValueValidationResult.Validated)
            {
                NotifyPropertyChanged(new PropertyChangedEventArgs(propEnum));
            }
            return result;
        }

        #region Building the rows

        private void Build()
        {
            Roots.Clear();
            if (mSelectedObjects.Length == 0)
            {
                return;
            }

            List<PropertyDescriptor[]> common = CommonProperties(mSelectedObjects);
            Dictionary<string, Property> categories = new Dictionary<string, Property>();
            foreach (PropertyDescriptor[] descriptors in common)
            {
                PropertyDescriptor pd = descriptors[0];
                SortedCategoryAttribute sorted = Find<SortedCategoryAttribute>(pd.Attributes);
                string category = sorted != null && !string.IsNullOrEmpty(sorted.Category) ? sorted.Category : pd.Category;
                Property categoryRow;
                if (!categories.TryGetValue(category, out categoryRow))
                {
                    categoryRow = new Property(this, null, category, category, null);
                    categoryRow.Expanded = true;
                    categoryRow.SortOrder = int.MaxValue;
                    categories.Add(category, categoryRow);
                    Roots.Add(categoryRow);
                }
                if (sorted != null)
                {
                    categoryRow.SortOrder = Math.Min(categoryRow.SortOrder, sorted.SortOrder);
                }
                categoryRow.Children.Add(CreateRow(categoryRow, descriptors, mSelectedObjects, null));
            }

            Sort(Roots);
            foreach (Property categoryRow in Roots)
            {
                Sort(categoryRow.Children);
            }

            for (PropertyEnumerator e = FirstProperty; e != e.RightBound; e.MoveNext())
            {
                if (PropertyCreated != null)
                {
                    PropertyCreated(this, new PropertyCreatedEventArgs((PropertyEnumerator)e.Clone()));
                }
            }
        }

        /// <summary>The properties every selected object has (same name and type, mergeable when several are
        /// selected): one descriptor for each object.</summary>
        private static List<PropertyDescriptor[]> CommonProperties(object[] objects)
        {
            PropertyDescriptorCollection[] all = objects.Select(o => GetProperties(o, null)).ToArray();
            List<PropertyDescriptor[]> common = new List<PropertyDescriptor[]>();
            foreach (PropertyDescriptor pd in all[0])
            {
                PropertyDescriptor[] descriptors = new PropertyDescriptor[objects.Length];
                descriptors[0] = pd;
                bool inAll = objects.Length == 1 || pd.Attributes[typeof(MergablePropertyAttribute)] == null
                    || ((MergablePropertyAttribute)pd.Attributes[typeof(MergablePropertyAttribute)]).AllowMerge;
                for (int i = 1; i < objects.Length && inAll; i++)
                {
                    descriptors[i] = all[i].Find(pd.Name, false);
                    inAll = descriptors[i] != null && descriptors[i].PropertyType == pd.PropertyType;
                }
                if (inAll)
                {
                    common.Add(descriptors);
                }
            }
            return common;
        }

        private static PropertyDescriptorCollection GetProperties(object component, ITypeDescriptorContext context)
        {
            Attribute[] browsable = new Attribute[] { BrowsableAttribute.Yes };
            TypeConverter converter = TypeDescriptor.GetConverter(component);
            if (converter != null && converter.GetPropertiesSupported(context))
            {
                return converter.GetProperties(context, component, browsable) ?? PropertyDescriptorCollection.Empty;
            }
            return TypeDescriptor.GetProperties(component, browsable);
        }

        private Property CreateRow(Property parent, PropertyDescriptor[] descriptors, object[] targets, PropertyValue parentValue)
        {
            PropertyDescriptor pd = descriptors[0];
            PropertyValue value = new PropertyValue(this, descriptors, targets, parentValue);
            Property row = new Property(this, parent, pd.Name, pd.DisplayName, value);
            SortedPropertyAttribute sorted = Find<SortedPropertyAttribute>(pd.Attributes);
            row.SortOrder = sorted == null ? int.MaxValue : sorted.SortOrder;

            PropertyLookAttribute look = Find<PropertyLookAttribute>(pd.Attributes);
            if (look != null && look.LookType != null && typeof(PropertyLook).IsAssignableFrom(look.LookType))
            {
                value.Look = (PropertyLook)Activator.CreateInstance(look.LookType);
            }

            PropertyFeelAttribute feel = Find<PropertyFeelAttribute>(pd.Attributes);
            PropertyFeel registered;
            if (feel != null && feel.PropertyFeelName != null && mFeels.TryGetValue(feel.PropertyFeelName, out registered))
            {
                value.Feel = registered;
            }
            else if (PropertyButtonFeel.ModalEditor(value) != null)
            {
                value.Feel = mButtonFeel;
            }
            else if (!pd.IsReadOnly && value.Converter.GetStandardValuesSupported(new PropertyValue.Context(value)))
            {
                value.Feel = mListFeel;
            }
            else if (!pd.IsReadOnly && value.Converter.CanConvertFrom(new PropertyValue.Context(value), typeof(string)))
            {
                value.Feel = mTextboxFeel;
            }

            AddChildren(row, value);
            return row;
        }

        /// <summary>Adds the child properties of a value whose TypeConverter has them.</summary>
        private void AddChildren(Property row, PropertyValue value)
        {
            row.Children.Clear();
            if (row.Depth >= MaxDepth || value.HasMultipleValues)
            {
                return;
            }
            object instance = value.GetValue();
            TypeConverter converter = value.Converter;
            PropertyValue.Context context = new PropertyValue.Context(value);
            if (instance == null || converter == null || !converter.GetPropertiesSupported(context))
            {
                return;
            }
            PropertyDescriptorCollection children = converter.GetProperties(context, instance, new Attribute[] { BrowsableAttribute.Yes });
            if (children == null)
            {
                return;
            }
            foreach (PropertyDescriptor child in children)
            {
                row.Children.Add(CreateRow(row, new PropertyDescriptor[] { child }, null, value));
            }
            Sort(row.Children);
        }

        private static void Sort(List<Property> rows)
        {
            List<Property> sorted = rows.OrderBy(r => r.SortOrder).ThenBy(r => r.DisplayName, StringComparer.CurrentCulture).ToList();
            rows.Clear();
            rows.AddRange(sorted);
        }

        private static T Find<T>(AttributeCollection attributes) where T : Attribute
        {
            return attributes.OfType<T>().FirstOrDefault();
        }

        #endregion

        #region Selection and in-place editing

        private void Select(Property row)
        {
            if (row == mSelected)
            {
                return;
            }
            if (!CommitInPlaceControl())
            {
                return;
            }
            CloseInPlaceControl();
            PropertyEnumerator previous = new PropertyEnumerator(this, mSelected, true);
            mSelected = row;
            if (PropertySelected != null)
            {
                PropertySelected(this, new PropertySelectedEventArgs(new PropertyEnumerator(this, row, true), previous));
            }
            ShowInPlaceControl();
            Invalidate();
        }

        private void ShowInPlaceControl()
        {
            if (mSelected == null || mSelected.Value == null || mSelected.Value.Feel == null)
            {
                return;
            }
            PropertyEnumerator propEnum = new PropertyEnumerator(this, mSelected, true);
            int index = DisplayedRows().IndexOf(mSelected);
            if (index < 0 || (mSelected.Value.IsReadOnly(propEnum) && mSelected.Value.Feel != mButtonFeel))
            {
                return;
            }
            mActiveFeel = mSelected.Value.Feel;
            mInPlaceCtrl = mActiveFeel.ShowControl(ValueRect(index), propEnum);
            if (mInPlaceCtrl != null)
            {
                mInPlaceCtrl.Leave += InPlaceCtrl_Leave;
            }
        }

        private void InPlaceCtrl_Leave(object sender, EventArgs e)
        {
            if (!mClosingControl)
            {
                CommitInPlaceControl();
            }
        }

        /// <summary>Writes the in-place control's value; false when it is refused and must keep the focus.</summary>
        private bool CommitInPlaceControl()
        {
            IInPlaceControl control = mInPlaceCtrl as IInPlaceControl;
            if (control == null || control.OwnerPropertyEnumerator == null)
            {
                return true;
            }
            PropertyValue.ValueValidationResult result = control.CommitChanges(true);
            return !(PropertyValue.IsErrorCode(result) && ValueNotValidBehaviorMode == ValueNotValidBehaviorModes.KeepFocus);
        }

        private void CloseInPlaceControl()
        {
            if (mInPlaceCtrl != null)
            {
                mClosingControl = true;
                mInPlaceCtrl.Leave -= InPlaceCtrl_Leave;
                bool hadFocus = mInPlaceCtrl.ContainsFocus;
                mInPlaceCtrl.Visible = false;
                if (hadFocus && CanFocus)
                {
                    Focus();
                }
                mClosingControl = false;
            }
            mInPlaceCtrl = null;
            mActiveFeel = null;
        }

        #endregion

        #region Layout, drawing and input

        private int RowHeight
        {
            get { return Font.Height + 6; }
        }

        private int LabelWidth
        {
            get { return Math.Max(Indent * 2, ClientSize.Width * 2 / 5); }
        }

        private List<Property> DisplayedRows()
        {
            List<Property> rows = new List<Property>();
            for (PropertyEnumerator e = FirstDisplayedProperty; e != e.RightBound; e.MoveNext())
            {
                rows.Add(e.Property);
            }
            return rows;
        }

        private Rectangle RowRect(int index)
        {
            return new Rectangle(0, index * RowHeight + AutoScrollPosition.Y, ClientSize.Width, RowHeight);
        }

        private Rectangle ValueRect(int index)
        {
            Rectangle row = RowRect(index);
            return new Rectangle(LabelWidth + 1, row.Y, Math.Max(0, row.Width - LabelWidth - 1), row.Height - 1);
        }

        private void UpdateLayout()
        {
            List<Property> rows = DisplayedRows();
            AutoScrollMinSize = new Size(0, rows.Count * RowHeight + (CommentsVisibility ? CommentsHeight : 0));
            if (mInPlaceCtrl != null && mActiveFeel != null)
            {
                int index = rows.IndexOf(mSelected);
                if (index < 0)
                {
                    CloseInPlaceControl();
                }
                else
                {
                    mActiveFeel.MoveControl(ValueRect(index), new PropertyEnumerator(this, mSelected, true));
                }
            }
            if (mUpdateCount == 0)
            {
                Invalidate();
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            UpdateLayout();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            List<Property> rows = DisplayedRows();
            using (Font bold = new Font(Font, FontStyle.Bold))
            using (Pen line = new Pen(SystemColors.ControlLight))
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    Property row = rows[i];
                    Rectangle rect = RowRect(i);
                    if (!rect.IntersectsWith(e.ClipRectangle))
                    {
                        continue;
                    }
                    int left = row.Depth * Indent;
                    if (row.Children.Count > 0)
                    {
                        Rectangle glyph = new Rectangle(left + 4, rect.Y + (rect.Height - 9) / 2, 8, 8);
                        g.DrawRectangle(SystemPens.ControlDark, glyph);
                        g.DrawLine(SystemPens.ControlText, glyph.Left + 2, glyph.Top + 4, glyph.Right - 2, glyph.Top + 4);
                        if (!row.Expanded)
                        {
                            g.DrawLine(SystemPens.ControlText, glyph.Left + 4, glyph.Top + 2, glyph.Left + 4, glyph.Bottom - 2);
                        }
                    }
                    Rectangle label = new Rectangle(left + Indent, rect.Y, (row.Value == null ? rect.Width : LabelWidth) - left - Indent, rect.Height);
                    if (row.Value == null)
                    {
                        g.FillRectangle(SystemBrushes.Control, new Rectangle(left + Indent, rect.Y, rect.Width, rect.Height));
                        TextRenderer.DrawText(g, row.DisplayName, bold, label, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
                        continue;
                    }
                    bool selected = row == mSelected;
                    using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : PropertyLabelBackColor))
                    {
                        g.FillRectangle(back, label);
                    }
                    TextRenderer.DrawText(g, row.DisplayName, Font, label, selected ? SystemColors.HighlightText : ForeColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);

                    Rectangle valueRect = ValueRect(i);
                    using (Brush back = new SolidBrush(PropertyValueBackColor))
                    {
                        g.FillRectangle(back, valueRect);
                    }
                    PropertyEnumerator propEnum = new PropertyEnumerator(this, row, true);
                    bool multiple = row.Value.HasMultipleValues;
                    Color color = row.Value.IsReadOnly(propEnum) ? SystemColors.GrayText : ForeColor;
                    g.SetClip(valueRect);
                    row.Value.Look.OnDraw(g, valueRect, color, propEnum, multiple ? string.Empty : null, multiple, PropertyValue.DrawValueIn.GridCell);
                    g.ResetClip();
                    g.DrawLine(line, 0, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
                    g.DrawLine(line, LabelWidth, rect.Top, LabelWidth, rect.Bottom);
                }
                if (CommentsVisibility)
                {
                    DrawComments(g, bold);
                }
            }
        }

        private void DrawComments(Graphics g, Font bold)
        {
            Rectangle area = new Rectangle(0, ClientSize.Height - CommentsHeight, ClientSize.Width, CommentsHeight);
            g.FillRectangle(SystemBrushes.Control, area);
            if (mSelected != null && mSelected.Value != null)
            {
                Rectangle text = Rectangle.Inflate(area, -GlobalTextMargin, -GlobalTextMargin);
                TextRenderer.DrawText(g, mSelected.DisplayName, bold, text, SystemColors.ControlText, TextFormatFlags.NoPrefix);
                text.Y += bold.Height;
                text.Height -= bold.Height;
                TextRenderer.DrawText(g, mSelected.Value.PropertyDescriptor.Description, Font, text, SystemColors.ControlText,
                    TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            }
        }

        private Property RowAt(Point point, out int index)
        {
            List<Property> rows = DisplayedRows();
            index = (point.Y - AutoScrollPosition.Y) / RowHeight;
            bool inComments = CommentsVisibility && point.Y >= ClientSize.Height - CommentsHeight;
            return !inComments && point.Y >= AutoScrollPosition.Y && index < rows.Count ? rows[index] : null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int index;
            Property row = RowAt(e.Location, out index);
            if (row == null)
            {
                return;
            }
            if (row.Children.Count > 0 && e.X < (row.Depth + 1) * Indent)
            {
                ExpandProperty(new PropertyEnumerator(this, row, true), !row.Expanded);
                return;
            }
            Select(row);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int index;
            Property row = RowAt(e.Location, out index);
            if (row != null && row.Children.Count > 0)
            {
                ExpandProperty(new PropertyEnumerator(this, row, true), !row.Expanded);
            }
            else if (row != null && row == mSelected && mInPlaceCtrl is IInPlaceControl)
            {
                ((IInPlaceControl)mInPlaceCtrl).ScrollValueOnDoubleClick(true, ScrollValueOnDoubleClickSource.MouseDoubleClick);
            }
        }

        /// <summary>Shows a value's tooltip when its text does not fit its cell.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index;
            Property row = RowAt(e.Location, out index);
            string tip = null;
            if (row != null && row.Value != null && e.X > LabelWidth)
            {
                Rectangle valueRect = ValueRect(index);
                using (Graphics g = CreateGraphics())
                {
                    if (row.Value.Look.GetTooltipStringSize(g, valueRect, e.Location, 0).Width + GlobalTextMargin > valueRect.Width)
                    {
                        tip = row.Value.Look.GetTooltipString(0);
                    }
                }
            }
            if (tip != mShownTip)
            {
                mShownTip = tip;
                mValueTip.SetToolTip(this, tip);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (mInPlaceCtrl != null && mInPlaceCtrl.ContainsFocus && (keyData == Keys.Enter || keyData == Keys.Escape))
            {
                IInPlaceControl control = mInPlaceCtrl as IInPlaceControl;
                if (keyData == Keys.Enter && control != null)
                {
                    control.CommitChanges(true);
                }
                else if (control != null)
                {
                    control.OwnerPropertyEnumerator = control.OwnerPropertyEnumerator;
                }
                return true;
            }
            if (Focused && (keyData == Keys.Up || keyData == Keys.Down))
            {
                List<Property> rows = DisplayedRows();
                int index = rows.IndexOf(mSelected) + (keyData == Keys.Up ? -1 : 1);
                if (index >= 0 && index < rows.Count)
                {
                    Select(rows[index]);
                }
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        #endregion
    }
}
