using System;
using VisualHint.SmartPropertyGrid;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;
using System.Windows.Forms;
using System.Drawing;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
    /// <summary>
    /// Abstract for and SPG Feel class the is intended for use in the in-place edit mode for the property grid.
    /// </summary>
    public abstract class PropertyEditor : PropertyFeel, IPropertyEditor
    {
        private Type m_inPlaceControlType;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PropertyEditor class.
        /// </summary>
        /// <param name="propertyGrid">PropertyGrid instance this editor is targeted for.</param>
        public PropertyEditor(PropertyGrid propertyGrid, Type inPlaceControlType)
            : base(propertyGrid)
        {
            if (inPlaceControlType == null)
            {
                throw new ArgumentNullException("inPlaceControlType");
            }

            this.m_inPlaceControlType = inPlaceControlType;
        }
        #endregion

        #region IPropertyFeel Members
        /// <summary>
        /// Gets the property grid this property editor is targeted for.
        /// </summary>
        public PropertyGrid PropertyGrid
        {
            get { return base.mPropCtrl; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the actual control used for editing.  The type was passed into the constructor for this class.
        /// </summary>
        protected virtual Control CreateControl()
        {
            Control control = base.mInPlaceCtrl;
            // The control is created once and reused on every later call, so the String editor's
            // settings persist across edits.
            if (base.mInPlaceCtrl == null)
            {
                control = (Control)Activator.CreateInstance(m_inPlaceControlType);
                // Never show even if it has own visible property
                control.Visible = false;
                control.Parent = base.mParentWnd;
                base.mInPlaceCtrl = control;
            }

            return control;
        }

        /// <summary>
        /// Shows the in-place edit control for the property grid.
        /// </summary>
        /// <param name="valueRect">Value rectangle.</param>
        /// <param name="propEnum">Property Enumerator.</param>
        /// <returns>Returns the in-place control being shown.</returns>
        public override Control ShowControl(System.Drawing.Rectangle valueRect, PropertyEnumerator propEnum)
        {
            Control control = CreateControl();

            // Creation listeners are notified before the owner enumerator, the font and the bounds
            // are set on the control.
            this.NotifyInPlaceControlCreated(propEnum);

            // Affect parent Grid via base property
            if (control is IInPlaceControl)
            {
                ((IInPlaceControl)control).OwnerPropertyEnumerator = propEnum;
            }

            control.Font = propEnum.Property.Value.Font;

            // Bounding rect
            MoveControl(valueRect, propEnum);

            return base.ShowControl(valueRect, propEnum);
        }

        /// <summary>
        /// Moves the control 
        /// </summary>
        public override void MoveControl(System.Drawing.Rectangle valueRect, PropertyEnumerator propEnum)
        {
            if (mInPlaceCtrl != null)
            {
                // The Graphics object is disposed right after the text metrics are read, and it
                // must not be used beyond that point.
                Graphics g = base.mParentWnd.CreateGraphics();
                Rectangle stringValueRect = propEnum.Property.Value.GetStringValueRect(g, valueRect, Point.Empty);
                int leftMargin = propEnum.Property.ParentGrid.GlobalTextMargin;
                // A margin of -1 means "use the grid's global text margin".
                stringValueRect.X -= (propEnum.Property.Value.EditboxLeftMargin == -1) ? leftMargin : propEnum.Property.Value.EditboxLeftMargin;
                stringValueRect.Width = valueRect.Right - stringValueRect.Left;

                // EditBox tweaking begins
                Rectangle editRect = stringValueRect;
                editRect.Inflate(0, -1); // Start with this then get more exact below

                Win32Calls.TEXTMETRIC TextMetric = new Win32Calls.TEXTMETRIC();
                Win32Calls.GetTextMetrics(g, mInPlaceCtrl.Font, ref TextMetric);
                g.Dispose();

                // The box is shrunk to the font's line height and centered; for example, a
                // 20-pixel row minus one pixel top and bottom with a 13-pixel font gives delta 5,
                // so Y moves by 2 and the height becomes 13.
                int delta = (editRect.Height - TextMetric.tmHeight);
                editRect.Y = editRect.Y + (delta / 2);
                editRect.Height = editRect.Height - delta;

                editRect = mPropCtrl.TransformRectIfRTL(editRect);
                // Bounds are only assigned when they change, which avoids needless relayout.
                if (mInPlaceCtrl.Bounds != editRect)
                {
                    mInPlaceCtrl.Bounds = editRect;
                }
            }
        }
        #endregion
    }
}
