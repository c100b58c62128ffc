using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Extended ComboBox class that supports item icons and auto-size dropdown
    /// </summary>
    public class ComboBoxEx : ComboBox
    {

        #region Defines and Constants

        /// <summary>
        /// Padding between left edge of the combobox and icon
        /// </summary>
        protected const int IMAGE_LEFT_PADDING = 3;

        /// <summary>
        /// Padding between iconand text
        /// </summary>
        protected const int IMAGE_RIGHT_PADDING = 3;

        #endregion

        #region Member Variables

        /// <summary>
        /// ImageList with icons that is used to render items
        /// </summary>
        protected ImageList m_imageList;

        /// <summary>
        /// Boolean indicates whether to show tooltip all the time
        /// </summary>
        protected bool m_showTooltipAlways;

        /// <summary>
        /// Boolean identifying if the AutoSize property is true
        /// </summary>
        protected bool m_autoSizeDropDown = true;

        /// <summary>
        /// Boolean identifying if the ShowToolTipForLongText property is true
        /// </summary>
        protected bool m_showTooltipForLongText = true;

        /// <summary>
        /// ToolTip needed to display the tooltip when the text doesnt fit inside the combobox
        /// </summary>
        protected ToolTip m_toolTip = new ToolTip();

        #endregion

        #region Constructors

        /// <summary>
        /// COnstructor initializes some member vars
        /// </summary>
        public ComboBoxEx()
        {
            // A list-only style keeps the typed text equal to an item's text, which the owner
            // drawing and tooltips rely on.
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            // Set on base because the hidden DrawMode setter below ignores every value.
            base.DrawMode = DrawMode.OwnerDrawFixed;
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Overridden to ensure that you cant set it to DrawMode.Normal
        /// </summary>
        public new DrawMode DrawMode
        {
            get
            {
                return base.DrawMode;
            }
            // Assignments are ignored so the mode stays OwnerDrawFixed and OnDrawItem keeps
            // painting icons.
            set
            {
            }
        }

        /// <summary>
        /// ComboBoxEx only - returns true if the ComboEx is active
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // The back colour changes only on a real state change; the base Enabled is hidden
                // only when the variable's type is ComboBoxEx.
                if (value != base.Enabled)
                {
                    base.Enabled = value;
                    this.BackColor = (base.Enabled) ? SystemColors.Window : SystemColors.Control;
                }
            }
        }

        /// <summary>
        /// Gets or sets the image list that displays items in the combo box.
        /// </summary>
        /// <value>The image list.</value>
        public ImageList ImageList
        {
            get
            {
                return this.m_imageList;
            }
            set
            {
                this.m_imageList = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically size the drop-down portion of the combobox so that all items are visible.
        /// </summary>
        /// <value>true, if the combobox should automatically resize the drop-down portion to show all items; otherwise, false.</value>
        public bool AutoSizeDropDown
        {
            get
            {
                return this.m_autoSizeDropDown;
            }
            set
            {
                this.m_autoSizeDropDown = value;
            }
        }

        /// <summary>
        /// ComboBoxEx only - Gets or sets whether or not Tool tip always appear for any of the combobox items.
        /// </summary>
        /// <value><c>true</c> if show tooltip always; otherwise, <c>false</c>.</value>
        public bool ShowTooltipAlways
        {
            get
            {
                return this.m_showTooltipAlways;
            }
            set
            {
                this.m_showTooltipAlways = value;
                // Always-on tooltips imply long-text tooltips, so the two flags never conflict.
                if (this.m_showTooltipAlways)
                    this.m_showTooltipForLongText = true;
            }
        }

        /// <summary>
        /// ComboBoxEx only - Gets or sets whether or not Tool tip should be shown for any item longer than control size.
        /// </summary>
        /// <value><c>true</c> if show tooltip for long text; otherwise, <c>false</c>.</value>
        public bool ShowTooltipForLongText
        {
            get
            {
                return this.m_showTooltipForLongText;
            }
            set
            {
                this.m_showTooltipForLongText = value;
                // Turning long-text tooltips off also turns off always-on tooltips, keeping the
                // same rule from the other side.
                if (!this.m_showTooltipForLongText)
                    this.m_showTooltipAlways = false;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ComboBox.SelectedIndexChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            // With no selection the tooltip is left as it was.
            if (this.SelectedIndex != -1)
            {
                ComboBoxExItem selectedItem = this.SelectedItem as ComboBoxExItem;
                if (selectedItem == null)
                {
                    // Plain items have no tooltip text of their own, so their display string is
                    // used.
                    ShowTooltipIfNeeded(this.Items[this.SelectedIndex].ToString());
                }
                else
                {
                    ShowTooltipIfNeeded(selectedItem.ToolTipText);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ComboBox.TextChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            ShowTooltipIfNeeded(this.Text);
        }

        /// <summary>
        /// ComboBoxEx only - Shows the tooltip based on the values of the m_showTooltipAlways and m_showTooltipForLongText boolean vars.
        /// </summary>
        /// <param name="text">Text to display in the tooltip</param>
        private void ShowTooltipIfNeeded(string text)
        {
            // Always-on tooltips skip measuring; otherwise the text must be wider than the space
            // left for it.
            bool showTooltip = this.m_showTooltipAlways;
            string tooltipText = string.Empty;

            if (!showTooltip && this.m_showTooltipForLongText)
            {
                // The Graphics handle is disposed at the end of this block; if measuring throws it
                // is not released.
                Graphics g = this.CreateGraphics();
                int scrollbarWidth = SystemInformation.VerticalScrollBarWidth;
                int imageSpacing = 0;
                if (this.m_imageList != null)
                {
                    imageSpacing = IMAGE_LEFT_PADDING + this.m_imageList.ImageSize.Width + IMAGE_RIGHT_PADDING;
                }
                int textWidth = (int)g.MeasureString(text, this.Font).Width;

                // Space left is the control width less the icon area and a scroll bar width; e.g.
                // Width 120, 16-pixel icons (3+16+3=22) and a 17-pixel scroll bar leave 81 pixels.
                if (textWidth > (this.Width - imageSpacing - scrollbarWidth))
                {
                    showTooltip = true;
                }

                g.Dispose();
            }

            if (showTooltip)
            {
                tooltipText = text;
            }

            // An empty string clears any tooltip set before.
            this.m_toolTip.SetToolTip(this, tooltipText);            
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        /// <value>The selected value.</value>
        public object SelectedItem
        {
            get
            {
                // Hides the base SelectedItem and returns the same object as the SelectedValue
                // below, the item at SelectedIndex.
                return this.SelectedValue;
            }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected value.</value>
        public object SelectedValue
        {
            // Hides the base SelectedValue, so ValueMember is not used; the value is the item
            // itself.
            get
            {
                object selectedValue = null;
                ;
                if (this.SelectedIndex != -1)
                {
                    selectedValue = this.Items[this.SelectedIndex];
                }
                return selectedValue;
            }
            set
            {
                int index = -1;
                if (value != null)
                {
                    for (int i = 0; i < this.Items.Count; i++)
                    {

                        bool isCurrent = false;

                        object item = this.Items[i];
                        // Strings are compared by content, other items by reference, so an equal
                        // but separate object is not found.
                        if (item is string && value is string)
                        {
                            if ((string)item == (string)value)
                            {
                                isCurrent = true;
                            }
                        }
                        else if (item == value)
                        {
                            isCurrent = true;
                        }

                        if (isCurrent)
                        {
                            index = i;
                            break;
                        }
                    }
                }
                // A null or missing value sets index -1 and clears the selection.
                this.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ComboBox.DropDown"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            if (this.m_autoSizeDropDown)
            {
                Graphics g = this.CreateGraphics();
                int scrollbarWidth = 0;
                // A scroll bar is added only when more items exist than the drop-down shows at
                // once.
                if (this.Items.Count > this.MaxDropDownItems)
                {
                    scrollbarWidth = SystemInformation.VerticalScrollBarWidth;
                }
                int imageSpacing = 0;
                if (this.m_imageList != null)
                {
                    imageSpacing = IMAGE_LEFT_PADDING + this.m_imageList.ImageSize.Width + IMAGE_RIGHT_PADDING;
                }
                int maxItemWidth = 0;
                foreach (object item in Items)
                {
                    // Measures ToString(), which is the display text for ComboBoxExItem, so the
                    // width matches what OnDrawItem paints.
                    int itemWidth = (int)g.MeasureString(item.ToString(), this.Font).Width;
                    maxItemWidth = Math.Max(maxItemWidth, itemWidth);
                }
                int newWidth = maxItemWidth + scrollbarWidth + imageSpacing;
                // 4 extra pixels are added only when the content is close to or wider than the
                // control; e.g. Width 100 and content 98 gives 102.
                if (newWidth > this.Width - 4)
                {
                    newWidth += 4;
                }
                // The drop-down is never made narrower than the control itself.
                if (newWidth < this.Width)
                {
                    newWidth = this.Width;
                }
                this.DropDownWidth = newWidth;
                g.Dispose();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ComboBox.DrawItem"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.DrawItemEventArgs" /> that contains the event data.</param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index != -1)
            {
                // Disabled items keep the control's background rather than the selection
                // highlight.
                if (this.Enabled)
                {
                    e.DrawBackground();
                }

                int imageWidth = 0;

                if (this.Items[e.Index] is ComboBoxExItem)
                {
                    ComboBoxExItem item = (ComboBoxExItem)this.Items[e.Index];

                    Image image = item.Image;
                    // An assigned Image takes precedence; ImageIndex is used only when no Image is
                    // set and an image list exists.
                    if ((image == null) && (item.ImageIndex != -1) && (this.m_imageList != null))
                    {
                        image = this.m_imageList.Images[item.ImageIndex];
                        // The list's ImageSize width is used for text spacing so all indexed items
                        // line up.
                        imageWidth = this.m_imageList.ImageSize.Width;
                    }
                    else if (image != null)
                    {
                        imageWidth = image.Width;
                    }

                    if (image != null)
                    {
                        ImageAttributes imageAttr = new ImageAttributes();
                        if (!this.Enabled)
                        {
                            // Standard luminance weights (0.299 R, 0.587 G, 0.114 B) turn the icon
                            // gray while keeping its alpha.
                            float[][] matrixItems = {
								new float[] {0.299f, 0.299f, 0.299f, 0, 0},
								new float[] {0.587f, 0.587f, 0.587f, 0, 0},
								new float[] {0.114f, 0.114f, 0.114f, 0, 0},
								new float[] {0      , 0      , 0      , 1, 0},
								new float[] {0      , 0      , 0      , 0, 0}};
                            ColorMatrix newColorMatrix = new ColorMatrix(matrixItems);
                            imageAttr.SetColorMatrix(newColorMatrix);
                        }
                        // Drawn at the image's own size from the row top; taller images are not
                        // scaled to the row.
                        e.Graphics.DrawImage(image,
                            new Rectangle(e.Bounds.X + IMAGE_LEFT_PADDING,
                                e.Bounds.Y,
                                image.Width,
                                image.Height),
                            0,
                            0,
                            image.Width,
                            image.Height,
                            GraphicsUnit.Pixel,
                            imageAttr);
                    }
                }

                string itemText = this.Items[e.Index].ToString();
                Color textColor = e.ForeColor;
                if (!Enabled)
                {
                    textColor = SystemColors.GrayText;
                }
                Brush textBrush = new SolidBrush(textColor);

                // Text shifts right past the icon only when an icon width is known; e.g. a
                // 16-pixel icon puts text at Left + 22.
                e.Graphics.DrawString(itemText, e.Font, textBrush, e.Bounds.Left + ((imageWidth == 0) ? 0 : IMAGE_LEFT_PADDING + imageWidth + IMAGE_RIGHT_PADDING), (float)e.Bounds.Top);

                textBrush.Dispose();
                e.DrawFocusRectangle();
            }

            // Runs even for index -1, so DrawItem handlers still fire for the empty edit area.
            base.OnDrawItem(e);
        }
        #endregion //Public Methods
    }

    /// <summary>
    /// Data model for ComboBoxExItem items
    /// </summary>
    public class ComboBoxExItem
    {
        #region Member Variables

        private string m_text;

        private int m_imageIndex;
        private Image m_image;

        private object m_tag;

        private string m_toolTipText;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxExItem"/> class.
        /// </summary>
        public ComboBoxExItem() :
            this(string.Empty, null, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxExItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        public ComboBoxExItem(string text) :
            this(text, null, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxExItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="tag">The tag.</param>
        public ComboBoxExItem(string text, object tag) :
            this(text, tag, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxExItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="imageIndex">Index of the image.</param>
        public ComboBoxExItem(string text, int imageIndex) :
            this(text, null, imageIndex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxExItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="image">The image.</param>
        public ComboBoxExItem(string text, Image image) :
            this(text, null, image)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxExItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="imageIndex">Index of the image.</param>
        public ComboBoxExItem(string text, object tag, int imageIndex)
        {
            this.Text = text;
            this.Tag = tag;
            this.ImageIndex = imageIndex;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxExItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="image">The image.</param>
        public ComboBoxExItem(string text, object tag, Image image)
        {
            this.Text = text;
            this.Tag = tag;
            this.ImageIndex = -1;
            this.Image = image;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Display Text;
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return this.m_text;
            }
            set
            {
                // The tooltip follows the text while the two are equal, including the first set
                // when both are null; once set separately it is kept.
                if (this.m_toolTipText == this.m_text)
                {
                    this.m_toolTipText = value;
                }
                this.m_text = value;
            }
        }

        /// <summary>
        /// Gets or sets the tool tip text.
        /// </summary>
        /// <value>The tool tip text.</value>
        public string ToolTipText
        {
            get
            {
                return this.m_toolTipText;
            }
            set
            {
                this.m_toolTipText = value;
            }
        }

        /// <summary>
        /// User data for whatever purpose. Comes in handy for object types
        /// </summary>
        /// <value>The tag.</value>
        public object Tag
        {
            get
            {
                return this.m_tag;
            }
            set
            {
                this.m_tag = value;
            }
        }

        /// <summary>
        /// Index associated with an icon in an image list
        /// </summary>
        /// <value>The index of the image.</value>
        public int ImageIndex
        {
            get
            {
                return this.m_imageIndex;
            }
            set
            {
                this.m_imageIndex = value;
            }
        }

        /// <summary>
        /// Alternative to image index: assign an image directly to an item
        /// </summary>
        /// <value>The image.</value>
        public Image Image
        {
            get
            {
                return this.m_image;
            }
            set
            {
                this.m_image = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return this.Text;
        }

        #endregion
    }
}
