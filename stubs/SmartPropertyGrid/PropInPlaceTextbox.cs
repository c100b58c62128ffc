// Stand-in for VisualHint.SmartPropertyGrid's PropInPlaceTextbox: the text box that edits a value in its
// grid cell; the SPG text editors (InPlaceTextBoxControl) derive from it.
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    public class PropInPlaceTextbox : TextBox, IInPlaceControl
    {
        private PropertyEnumerator mOwnerPropertyEnum;

        public PropInPlaceTextbox(bool isPassword)
        {
            BorderStyle = BorderStyle.None;
            UseSystemPasswordChar = isPassword;
        }

        public virtual PropertyEnumerator OwnerPropertyEnumerator
        {
            get { return mOwnerPropertyEnum; }
            set
            {
                mOwnerPropertyEnum = value == null ? null : (PropertyEnumerator)value.Clone();
                if (value != null)
                {
                    base.Text = mOwnerPropertyEnum.Property.Value.DisplayString;
                    SelectAll();
                }
            }
        }

        /// <summary>Converts the text and writes it to the property; a refused value is put back to the
        /// property's own text when the grid restores invalid values.</summary>
        public virtual PropertyValue.ValueValidationResult CommitChanges(bool final)
        {
            if (mOwnerPropertyEnum == null)
            {
                return PropertyValue.ValueValidationResult.PreviousValueRestored;
            }

            PropertyGrid grid = mOwnerPropertyEnum.Property.ParentGrid;
            PropertyValue.ValueValidationResult result = grid.CommitText(mOwnerPropertyEnum, base.Text);
            bool restore = grid.ValueNotValidBehaviorMode == PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore;
            if (!PropertyValue.IsErrorCode(result) || restore)
            {
                base.Text = mOwnerPropertyEnum.Property.Value.DisplayString;
            }
            return PropertyValue.IsErrorCode(result) && restore ? PropertyValue.ValueValidationResult.PreviousValueRestored : result;
        }

        public virtual bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            return false;
        }
    }
}
