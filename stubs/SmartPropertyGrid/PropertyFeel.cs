// Stand-in for VisualHint.SmartPropertyGrid's PropertyFeel and IInPlaceControl: a feel, registered on the
// grid under a name, shows the in-place control that edits the selected property's value; the control
// writes the value back through CommitChanges. The SPG editors derive from PropertyFeel.
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    public interface IInPlaceControl
    {
        PropertyEnumerator OwnerPropertyEnumerator { get; set; }

        PropertyValue.ValueValidationResult CommitChanges(bool final);

        bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source);
    }

    public class PropertyFeel
    {
        protected PropertyGrid mPropCtrl;
        protected Control mParentWnd;
        protected Control mInPlaceCtrl;

        public PropertyFeel(PropertyGrid grid)
        {
            mPropCtrl = grid;
            mParentWnd = grid;
        }

        internal Control InPlaceCtrl
        {
            get { return mInPlaceCtrl; }
        }

        /// <summary>Shows the in-place control (made by the derived feel) over the value cell.</summary>
        public virtual Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl != null)
            {
                mInPlaceCtrl.Visible = true;
                mInPlaceCtrl.BringToFront();
                mInPlaceCtrl.Focus();
            }
            return mInPlaceCtrl;
        }

        public virtual void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl != null)
            {
                mInPlaceCtrl.Bounds = mPropCtrl.TransformRectIfRTL(valueRect);
            }
        }

        protected void NotifyInPlaceControlCreated(PropertyEnumerator propEnum)
        {
            mPropCtrl.OnInPlaceCtrlCreated(new InPlaceCtrlCreatedEventArgs(propEnum, mInPlaceCtrl));
        }
    }
}
