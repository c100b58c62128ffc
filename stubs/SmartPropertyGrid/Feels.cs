// Stand-in for VisualHint.SmartPropertyGrid's built-in feels (namespace VisualHint.SmartPropertyGrid.PropertyEditor):
// the text box feel the grid gives every writable property that names no feel of its own, the list feel of
// a value whose TypeConverter has standard values, the "checkbox" feel that toggles a boolean (a [Flags]
// enumeration: a check box a flag), and the button feel ("...") of a value whose UITypeEditor opens a dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid.PropertyEditor
{
    public class PropertyTextboxFeel : PropertyFeel
    {
        public PropertyTextboxFeel(PropertyGrid grid)
            : base(grid)
        {
        }

        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl == null)
            {
                mInPlaceCtrl = new PropInPlaceTextbox(false);
                mInPlaceCtrl.Visible = false;
                mInPlaceCtrl.Parent = mParentWnd;
            }
            NotifyInPlaceControlCreated(propEnum);
            ((IInPlaceControl)mInPlaceCtrl).OwnerPropertyEnumerator = propEnum;
            mInPlaceCtrl.Font = propEnum.Property.Value.Font;
            MoveControl(valueRect, propEnum);
            return base.ShowControl(valueRect, propEnum);
        }

        public override void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl != null)
            {
                int margin = mPropCtrl.GlobalTextMargin;
                Rectangle rect = new Rectangle(valueRect.X + margin, valueRect.Y + (valueRect.Height - mInPlaceCtrl.Font.Height) / 2,
                    valueRect.Width - margin, mInPlaceCtrl.Font.Height);
                mInPlaceCtrl.Bounds = mPropCtrl.TransformRectIfRTL(rect);
            }
        }
    }

    public class PropertyListFeel : PropertyFeel
    {
        public PropertyListFeel(PropertyGrid grid)
            : base(grid)
        {
        }

        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl == null)
            {
                mInPlaceCtrl = new PropInPlaceList { Visible = false, Parent = mParentWnd };
            }
            NotifyInPlaceControlCreated(propEnum);
            ((IInPlaceControl)mInPlaceCtrl).OwnerPropertyEnumerator = propEnum;
            MoveControl(valueRect, propEnum);
            return base.ShowControl(valueRect, propEnum);
        }
    }

    /// <summary>The TypeConverter's standard values in a drop-down list, with free text unless they are
    /// exclusive; a choice from the list is written to the property at once.</summary>
    public class PropInPlaceList : ComboBox, IInPlaceControl
    {
        private PropertyEnumerator mOwnerPropertyEnum;

        public PropertyEnumerator OwnerPropertyEnumerator
        {
            get { return mOwnerPropertyEnum; }
            set
            {
                mOwnerPropertyEnum = value == null ? null : (PropertyEnumerator)value.Clone();
                Items.Clear();
                if (value != null)
                {
                    PropertyValue propertyValue = mOwnerPropertyEnum.Property.Value;
                    PropertyValue.Context context = new PropertyValue.Context(propertyValue);
                    DropDownStyle = propertyValue.Converter.GetStandardValuesExclusive(context) ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
                    foreach (object standard in propertyValue.Converter.GetStandardValues(context))
                    {
                        Items.Add(propertyValue.Converter.ConvertToString(context, standard));
                    }
                    Text = propertyValue.DisplayString;
                }
            }
        }

        public PropertyValue.ValueValidationResult CommitChanges(bool final)
        {
            if (mOwnerPropertyEnum == null)
            {
                return PropertyValue.ValueValidationResult.PreviousValueRestored;
            }
            return mOwnerPropertyEnum.Property.ParentGrid.CommitText(mOwnerPropertyEnum, Text);
        }

        public bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            return false;
        }

        protected override void OnSelectionChangeCommitted(System.EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            CommitChanges(true);
        }
    }

    public partial class PropertyCheckboxFeel : PropertyFeel
    {
        public PropertyCheckboxFeel(PropertyGrid grid)
            : base(grid)
        {
        }

        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            bool flags = IsFlags(propEnum.Property.Value);
            if (mInPlaceCtrl == null || (mInPlaceCtrl is PropInPlaceFlags) != flags)
            {
                if (mInPlaceCtrl != null)
                {
                    mInPlaceCtrl.Dispose();
                }
                mInPlaceCtrl = flags ? (Control)new PropInPlaceFlags() : new PropInPlaceCheckbox();
                mInPlaceCtrl.Visible = false;
                mInPlaceCtrl.Parent = mParentWnd;
            }
            NotifyInPlaceControlCreated(propEnum);
            ((IInPlaceControl)mInPlaceCtrl).OwnerPropertyEnumerator = propEnum;
            MoveControl(valueRect, propEnum);
            return base.ShowControl(valueRect, propEnum);
        }
    }

    public partial class PropertyCheckboxFeel
    {
        internal static bool IsFlags(PropertyValue value)
        {
            Type type = value.PropertyDescriptor.PropertyType;
            return type.IsEnum && type.IsDefined(typeof(FlagsAttribute), false);
        }

        /// <summary>The flags of the value's enumeration: its values of one bit.</summary>
        internal static IEnumerable<object> Flags(PropertyValue value)
        {
            return Enum.GetValues(value.PropertyDescriptor.PropertyType).Cast<object>().Where(flag =>
            {
                long bit = Convert.ToInt64(flag);
                return bit != 0 && (bit & (bit - 1)) == 0;
            });
        }

        /// <summary>A flag's text, as the property's TypeConverter gives it.</summary>
        internal static string FlagText(PropertyValue value, object flag)
        {
            return value.Converter.ConvertToString(new PropertyValue.Context(value), flag);
        }
    }

    /// <summary>The flags of a [Flags] enumeration edited in place, a check box each; each click writes the new
    /// value to the property (the property may keep another, or refuse it).</summary>
    public class PropInPlaceFlags : FlowLayoutPanel, IInPlaceControl
    {
        private PropertyEnumerator mOwnerPropertyEnum;
        private bool mLoading;

        public PropInPlaceFlags()
        {
            BackColor = SystemColors.Window;
            WrapContents = false;
        }

        public PropertyEnumerator OwnerPropertyEnumerator
        {
            get { return mOwnerPropertyEnum; }
            set
            {
                mOwnerPropertyEnum = value == null ? null : (PropertyEnumerator)value.Clone();
                mLoading = true;
                Controls.Clear();
                if (mOwnerPropertyEnum != null)
                {
                    PropertyValue propertyValue = mOwnerPropertyEnum.Property.Value;
                    long flags = Convert.ToInt64(propertyValue.GetValue());
                    foreach (object flag in PropertyCheckboxFeel.Flags(propertyValue))
                    {
                        long bit = Convert.ToInt64(flag);
                        CheckBox box = new CheckBox { Text = PropertyCheckboxFeel.FlagText(propertyValue, flag), Tag = flag, AutoSize = true, Checked = (flags & bit) == bit };
                        box.CheckedChanged += delegate { if (!mLoading) CommitChanges(true); };
                        Controls.Add(box);
                    }
                }
                mLoading = false;
            }
        }

        public PropertyValue.ValueValidationResult CommitChanges(bool final)
        {
            if (mOwnerPropertyEnum == null)
            {
                return PropertyValue.ValueValidationResult.PreviousValueRestored;
            }
            PropertyValue value = mOwnerPropertyEnum.Property.Value;
            long flags = Controls.Cast<CheckBox>().Where(box => box.Checked).Aggregate(0L, (all, box) => all | Convert.ToInt64(box.Tag));
            object newValue = Enum.ToObject(value.PropertyDescriptor.PropertyType, flags);
            PropertyEnumerator invalidPropEnum;
            value.PreviousValue = value.GetValue();
            PropertyValue.ValueValidationResult result = value.SetValueFromInPlaceCtrl(ref newValue, out invalidPropEnum, this);
            value.Grid.NotifyValueValidation(new ValueValidationEventArgs(mOwnerPropertyEnum, invalidPropEnum, newValue, result, value.LastExceptionByClient));
            if (result == PropertyValue.ValueValidationResult.Validated)
            {
                value.Grid.NotifyPropertyChanged(new PropertyChangedEventArgs(mOwnerPropertyEnum));
            }
            // the property may keep another value than the one asked for: show what it holds
            OwnerPropertyEnumerator = mOwnerPropertyEnum;
            value.Grid.Invalidate();
            return result;
        }

        public bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            return false;
        }
    }

    /// <summary>A "..." button at the right of the value cell: it opens the value's UITypeEditor (a dialog) and writes
    /// back the value it returns.</summary>
    public class PropertyButtonFeel : PropertyFeel
    {
        private PropertyEnumerator mOwnerPropertyEnum;

        public PropertyButtonFeel(PropertyGrid grid)
            : base(grid)
        {
        }

        internal static UITypeEditor ModalEditor(PropertyValue value)
        {
            UITypeEditor editor = value.PropertyDescriptor.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
            object instance = value.GetValue();
            if (editor == null && instance != null)
            {
                editor = TypeDescriptor.GetEditor(instance, typeof(UITypeEditor)) as UITypeEditor;
            }
            return editor != null && editor.GetEditStyle(new PropertyValue.Context(value)) == UITypeEditorEditStyle.Modal ? editor : null;
        }

        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl == null)
            {
                Button button = new Button { Text = "...", Visible = false, Parent = mParentWnd };
                button.Click += delegate { Edit(); };
                mInPlaceCtrl = button;
            }
            mOwnerPropertyEnum = (PropertyEnumerator)propEnum.Clone();
            NotifyInPlaceControlCreated(propEnum);
            MoveControl(valueRect, propEnum);
            return base.ShowControl(valueRect, propEnum);
        }

        public override void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl != null)
            {
                int width = Math.Min(valueRect.Height + 6, valueRect.Width);
                mInPlaceCtrl.Bounds = mPropCtrl.TransformRectIfRTL(new Rectangle(valueRect.Right - width, valueRect.Top, width, valueRect.Height));
            }
        }

        private void Edit()
        {
            PropertyValue value = mOwnerPropertyEnum.Property.Value;
            object current = value.GetValue();
            PropertyValue.Context context = new PropertyValue.Context(value);
            object edited = ModalEditor(value).EditValue(context, context, current);
            if (!Equals(edited, current) && !value.IsReadOnly(mOwnerPropertyEnum))
            {
                PropertyEnumerator invalidPropEnum;
                value.SetValueFromInPlaceCtrl(ref edited, out invalidPropEnum, mInPlaceCtrl);
            }
            mPropCtrl.RefreshProperties();
        }
    }

    /// <summary>Check box edited in place; each click writes the new state to the property.</summary>
    public class PropInPlaceCheckbox : CheckBox, IInPlaceControl
    {
        private PropertyEnumerator mOwnerPropertyEnum;
        private bool mLoading;

        public PropInPlaceCheckbox()
        {
            BackColor = SystemColors.Window;
        }

        public PropertyEnumerator OwnerPropertyEnumerator
        {
            get { return mOwnerPropertyEnum; }
            set
            {
                mOwnerPropertyEnum = value == null ? null : (PropertyEnumerator)value.Clone();
                mLoading = true;
                Checked = value != null && true.Equals(mOwnerPropertyEnum.Property.Value.GetValue());
                mLoading = false;
            }
        }

        public PropertyValue.ValueValidationResult CommitChanges(bool final)
        {
            if (mOwnerPropertyEnum == null)
            {
                return PropertyValue.ValueValidationResult.PreviousValueRestored;
            }
            return mOwnerPropertyEnum.Property.ParentGrid.CommitText(mOwnerPropertyEnum, Checked.ToString());
        }

        public bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            Checked = !Checked;
            return true;
        }

        protected override void OnCheckedChanged(System.EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (!mLoading)
            {
                CommitChanges(true);
            }
        }
    }
}
