using System;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Flat panel which provides automatic scrolling when its size is too small to display all of the controls it contains.
    /// All of the panel's child controls must be entirely visible and placed within its height/width.  Note: In order to
    /// use this control, do not set its parent.  It is constructed, then the frame adds the control to its own parent control.
    /// Set Dock property to Fill in order to complete resizing of this control.
    /// </summary>
    public partial class ScrollablePanel : Panel
    {
        private ScrollingHelper helper;
        private bool inputPanelChanged;        

        /// <summary>
        /// True if scrolling is enabled for this control, false otherwise.  Must be set before SetScrollableChildControls is called
        /// in order to take effect.
        /// </summary>
        public bool ScrollingEnabled
        {
            get { return helper.ScrollingEnabled; }
            set { helper.ScrollingEnabled = value; }
        }
        
        /// <summary>
        /// Default constructor.  Initializes private members.
        /// </summary>
        public ScrollablePanel()
        {
            InitializeComponent();
            // Created after InitializeComponent and before any use of ScrollingEnabled, whose
            // getter and setter go through helper.
            helper = new ScrollingHelper(this);
            inputPanelChanged = false;
        }

        /// <summary>
        /// Method restores the margins to their original settings.  Must call before sizing the container when
        /// the scrollable panel has already been constructed and all child controls have been added.
        /// </summary>
        public void ResetScrollingMargins()
        {
            helper.ResetMargins();
        }

        /// <summary>
        /// Method adds scrolling functionality to all child controls of this scrollable panel.  Scrolling cannot be
        /// added more than one time or the margins will expand each time scrolling is added
        /// </summary>
        public void AddScrollingToChildControls()
        {
            helper.AttachChildControls();
        }

        /// <summary>
        /// Method determines scroll direction during panel load with initial scrollable child controls.
        /// </summary>
        /// <param name="pe">Paint event FCL arguments.</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            helper.DetermineScrollDirection();
        }

        /// <summary>
        /// Resets scrolling of child controls if input panel visibility changed.
        /// </summary>
        /// <param name="e">CLR event arguments.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Repaints only when the input panel changed since the last resize. Invalidate leads
            // to OnPaint and OnPaintBackground, which recompute the scroll direction for the new
            // size.
            if (inputPanelChanged)
            {
                Invalidate();
                // Cleared so later resizes with no input panel change do not force another
                // repaint.
                inputPanelChanged = false;
            }
        }

        /// <summary>
        /// Determines initial scroll direction if this is the first time called.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Runs on every background paint as well as in OnPaint, so the direction is checked
            // twice on a full repaint.
            helper.DetermineScrollDirection();
        }

        /// <summary>
        /// Update flag so input panel changed can be checked.
        /// </summary>
        /// <param name="sender">Sender of event, our form.</param>
        /// <param name="e">Event args.</param>
        private void InputPanelEnabledChanged(object sender, EventArgs e)
        {
            // Only sets the flag. The repaint waits for the next OnResize, when the new size is
            // known.
            inputPanelChanged = true;
        }
    }
}
