// Stand-in for VisualHint.SmartPropertyGrid's built-in feels (namespace VisualHint.SmartPropertyGrid.PropertyEditor):
// the text box feel the grid gives every writable property that names no feel of its own, and the
// "checkbox" feel that toggles a boolean.
using System.Drawing;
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

    public class PropertyCheckboxFeel : PropertyFeel
    {
        public PropertyCheckboxFeel(PropertyGrid grid)
            : base(grid)
        {
        }

        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl == null)
            {
                mInPlaceCtrl = new PropInPlaceCheckbox();
                mInPlaceCtrl.Visible = false;
                mInPlaceCtrl.Parent = mParentWnd;
            }
            NotifyInPlaceControlCreated(propEnum);
            ((IInPlaceControl)mInPlaceCtrl).OwnerPropertyEnumerator = propEnum;
            MoveControl(valueRect, propEnum);
            return base.ShowControl(valueRect, propEnum);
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
