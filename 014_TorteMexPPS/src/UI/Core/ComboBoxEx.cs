using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
  /// <summary>
  /// A class to enhance the default ComboBox
  /// </summary>
  public class ComboBoxEx : System.Windows.Forms.ComboBox
  {
    protected const int IMAGE_LEFT_PADDING = 3;
    protected const int IMAGE_RIGHT_PADDING = 3;

    protected System.Windows.Forms.ImageList m_imageList;

    protected bool m_showTooltipAlways;
    protected bool m_autoSizeDropDown = true;
    protected bool m_showTooltipForLongText = true;

    protected ToolTip m_toolTip = new ToolTip();
    
    public ComboBoxEx()
    {
      // Always a drop-down list drawn by OnDrawItem.
      this.DropDownStyle = ComboBoxStyle.DropDownList;
      // Set through base because this class's DrawMode setter discards every assignment, designer
      // ones included.
      base.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      
     }//public ComboBoxEx

    /// <summary>
    /// Drawmode for the control
    /// </summary>
    /// <remarks>This property is override to stop other classes from
    /// changing the draw mode</remarks>
    public new DrawMode DrawMode
    {
      get 
      {
        return base.DrawMode;      
      }
      set
      {
        // Do Nothing
      }
    }//public DrawMode DrawMode

    /// <summary>
    /// This hides rather than overrides Enabled. The back colour is only switched when the property
    /// is set through a ComboBoxEx reference; setting Control.Enabled directly leaves it.
    /// </summary>
    public new bool Enabled
    {
      get
      {
        return base.Enabled;
      }
      set
      {
        // Only a real change touches BackColor: Window when enabled, Control when disabled,
        // replacing any custom colour.
        if ( value != base.Enabled )
        {
          base.Enabled = value;
          this.BackColor = ( base.Enabled == true ? System.Drawing.SystemColors.Window: System.Drawing.SystemColors.Control ); 
        }
      }
    }//public bool Enabled

    /// <summary>
    /// Get or set the ImageList containing images for the ComboBoxEx items
    /// </summary>
    public System.Windows.Forms.ImageList ImageList
    {
      get { return m_imageList; }
      set { m_imageList = value; }
    }//public System.Windows.Forms.ImageList ImageList

    /// <summary>
    /// get or set the value indicating if the drop-down portion of the ComboBoxEx should be
    /// automatically resized to fit its items
    /// </summary>
    public bool AutoSizeDropDown
    {
      get { return m_autoSizeDropDown; }
      set { m_autoSizeDropDown = value; }
    }//public bool AutoSizeDropDown

    /// <summary>
    /// Gets or sets a value determining if the selected item tooltip
    /// will always be displayed
    /// </summary>
    public bool ShowTooltipAlways
    {
      get
      {
        return (m_showTooltipAlways);
      }
      set
      {
        // The two tooltip flags stay consistent: "always" implies "for long text", and turning
        // long text off also clears "always".
        m_showTooltipAlways = value;
        if (m_showTooltipAlways == true)
        {
          m_showTooltipForLongText = true;
        }
      }
    }//public bool ShowTooltipAlways

    /// <summary>
    /// Gets or sets a value determining if the selected item tooltip
    /// will be displayed if, and only if, the text of the selected item
    /// is too long to fit the display area of the combo box.
    /// </summary>
    public bool ShowTooltipForLongText
    {
      get
      {
        return (m_showTooltipForLongText);
      }
      set
      {
        m_showTooltipForLongText = value;
        if (m_showTooltipForLongText == false)
        {
          m_showTooltipAlways = false;
        }
      }
    }//public bool ShowTooltipForLongText

    /// <summary>
    /// Raises the <see cref="SelectedIndexChanged">SelectedIndexChanged</see> event
    /// </summary>
    /// <param name="e"></param>
    protected override void OnSelectedIndexChanged( EventArgs e )
    {
      base.OnSelectedIndexChanged( e );

      // With no selection (-1) the current tooltip is left as it is.
      if (this.SelectedIndex != -1)
      {              
        // ComboBoxExItem entries use ToolTipText, which follows Text unless set separately. Any
        // other item uses its ToString text.
        ComboBoxExItem item = ( this.SelectedItem as ComboBoxExItem );
        if (item == null)
        {
          ShowTooltipIfNeeded( this.Items[this.SelectedIndex].ToString() );
        }
        else
        {
          ShowTooltipIfNeeded( item.ToolTipText );
        }
      }      
    }//protected override void OnSelectedIndexChanged()

    /// <summary>
    /// Raises the <see cref="TextChanged">TextChanged</see> event
    /// </summary>
    /// <param name="e"></param>
    protected override void OnTextChanged( EventArgs e )
    {
      base.OnTextChanged( e );
      ShowTooltipIfNeeded( this.Text );
    }//protected override void OnTextChanged()

    /// <summary>
    /// Displays the tooltip if the combo box is configured
    /// to display the tooltip for long text, and the
    /// selected item's text, when drawn at the dimensions
    /// of the combo box, is longer than the combo box as a result
    /// of the selected item's text change.
    /// </summary>
    /// <param name="text">text of the item the user has selected</param>
    private void ShowTooltipIfNeeded( string text )
    {
      bool showTooltip = m_showTooltipAlways;
      string tooltipText = string.Empty;

      // Measured only when the tooltip is not forced on and long-text tooltips are enabled.
      if (showTooltip == false && m_showTooltipForLongText)
      {
        Graphics graphics = this.CreateGraphics();
        int vScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
        int imageSize = 0;
        if (m_imageList != null)
        {
          // Room taken by an icon: padding on both sides, e.g. 3 + 16 + 3 = 22 px for a 16 px
          // image list.
          imageSize = IMAGE_LEFT_PADDING + m_imageList.ImageSize.Width + IMAGE_RIGHT_PADDING;          
        }
        int itemWidth = (int)graphics.MeasureString(text, this.Font).Width;

        // The text fits if it is no wider than the box less icon and scroll-bar width. E.g. Width
        // 120, icon block 22, scroll bar 17 gives a tooltip for text wider than 81 px.
        if (itemWidth > this.Width - imageSize - vScrollBarWidth)
        {
          showTooltip = true;
        }
        graphics.Dispose();
      }
      
      if (showTooltip == true)
      {
        tooltipText = text;
      }
      
      // An empty string clears any tooltip for the control, so short text removes a previously
      // shown one.
      m_toolTip.SetToolTip(this, tooltipText);
    }

    /// <summary>
    /// Returns the data bound item that is selected
    /// </summary>
    public object SelectedItem
    {
      // Hides ComboBox.SelectedItem and returns the raw entry at SelectedIndex, not a data-bound
      // value.
      get
      {
        return this.SelectedValue;
      }
    }//object SelectedItem

    /// <summary>
    /// Returns or selects an item in the list based on
    /// a matching value
    /// </summary>
    public new object SelectedValue
    {
      get
      {
        object val = null;
        if (this.SelectedIndex != -1)
        {
          val = Items[this.SelectedIndex];
        }//if 

        return val;
      }
      set
      {

        // find a match based on value
        int foundIndex = -1;
        // Null or an unmatched value selects index -1, which clears the selection.
        if (value != null)
        {
          for( int x=0; x<Items.Count; x++ )
          {
            bool match = false;

            object obj = Items[x];

            // Strings match by content. Every other object matches by reference only, so an equal
            // but distinct instance is not found.
            if (obj is string && value is string)
            {
              if ((string)obj == (string)value)
              {
                match = true;
              }
            }
            else
            {
              if (obj == value)
              {
                match = true;
              }
            }

            if (match)
            {
              foundIndex = x;
              break;
            }//if match
          }//for each item
        }//if not null

        // set the selected index
        SelectedIndex = foundIndex;
      }
    }//object SelectedValue


    /// <summary>
    /// Raises the <see cref="DropDown">DropDown</see> event
    /// </summary>
    /// <param name="e"></param>
    protected override void OnDropDown( EventArgs e )
    {
      base.OnDropDown (e);

      // The drop-down is widened to the widest entry plus icon block and, when needed, scroll bar.
      // It is never narrower than the box itself.
      if (m_autoSizeDropDown)
      {
        Graphics graphics = this.CreateGraphics();

        int vScrollBarWidth = 0;
        // The list only scrolls when there are more entries than MaxDropDownItems, so only then is
        // the scroll-bar width reserved.
        if (Items.Count > this.MaxDropDownItems)
        {
          vScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
        }
        int imageSize = 0;
        if (m_imageList != null)
        {
          imageSize = IMAGE_LEFT_PADDING + m_imageList.ImageSize.Width + IMAGE_RIGHT_PADDING;          
        }

        int maxWidth = 0;
        foreach (object item in Items)
        {
          int itemWidth = (int)graphics.MeasureString(item.ToString(), this.Font).Width;
          maxWidth = Math.Max( maxWidth, itemWidth );
        }

        int dropDownWidth = maxWidth + vScrollBarWidth + imageSize;
        // The 4 px margin is added only when the list is already wider than the box less 4. E.g.
        // widest text 150, icon block 22, scroll bar 17 gives 189. With Width 100 that becomes
        // 193.
        if ( dropDownWidth > ( this.Width  - 4) )
        {
          dropDownWidth += 4;
        }
        if ( dropDownWidth < this.Width )
        {
          dropDownWidth = this.Width;
        }
        this.DropDownWidth = dropDownWidth;

        graphics.Dispose();        
      }      
    }//protected override void OnDropDown()

    /// <summary>
    /// Raises the <see cref="DrawItem">DrawItem</see> event.
    /// </summary>
    /// <remarks>This events renders the image and text for a ComboBoxEx item</remarks>
    /// <param name="e"></param>
    protected override void OnDrawItem( DrawItemEventArgs e )
    {
      // Do not paint if the index is -1
      if ( e.Index != -1 ) 
      {
        // Index -1 (an empty box) paints nothing of its own. A disabled item skips the highlight
        // background and keeps the control's grey one.
        if (this.Enabled)
        {
          e.DrawBackground();
        }
        
        // Retrieve image details
        int imageSize = 0;
        if ( Items[e.Index] is ComboBoxExItem )
        {
          ComboBoxExItem comboboxItem = (ComboBoxExItem)Items[e.Index];

          // Retrieve the Image for the value, if not assigned using the item's index
          Image image = comboboxItem.Image;
          // An explicit Image wins over ImageIndex. The index is used only when an image list is
          // assigned and the index is not -1.
          if ( image == null && comboboxItem.ImageIndex != -1 && m_imageList != null )
          {
            image = m_imageList.Images[comboboxItem.ImageIndex];
            imageSize = m_imageList.ImageSize.Width;
          }
          else if ( image != null )
          {
            imageSize = image.Width;
          }
          if ( image != null )
          {            
            // Paint the rectangle for the Image
            ImageAttributes imageAttr = new ImageAttributes();
            if (!this.Enabled)
            {
              // Greyscale for disabled items: each of R, G and B becomes the weighted sum 0.299R +
              // 0.587G + 0.114B. E.g. pure red turns grey at 0.299. The alpha row keeps
              // transparency.
              float[][] matrix = new float[][] {
                new float[] { 0.299f, 0.299f, 0.299f, 0, 0 },
                new float[] { 0.587f, 0.587f, 0.587f, 0, 0 },
                new float[] { 0.114f, 0.114f, 0.114f, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { 0, 0, 0, 0, 0 } // No changes to the alpha color value.
              };

              ColorMatrix cm = new ColorMatrix( matrix );
              imageAttr.SetColorMatrix(cm);
            }

            // Drawn at the image's own size at the top of the item bounds, not scaled to the item
            // height.
            e.Graphics.DrawImage( image, 
              new Rectangle( e.Bounds.X + IMAGE_LEFT_PADDING, e.Bounds.Y, image.Width, image.Height ),
              0,0,image.Width,image.Height, GraphicsUnit.Pixel, imageAttr );           
          }
        }//if not null

        // Setup pair of objects to help paint our text
        string itemString = Items[e.Index].ToString();
        Color foreColor = e.ForeColor;
        if (!this.Enabled)
        {
          foreColor = SystemColors.GrayText;
        }
        // Text starts after the icon block when there is an image, e.g. at 3 + 16 + 3 = 22 px.
        // Otherwise it starts at the item's left edge.
        Brush br = new SolidBrush( foreColor );                          
  
        // Paint the text
        e.Graphics.DrawString( itemString, e.Font, br, 
          e.Bounds.Left + ( imageSize == 0 ? 0 : IMAGE_LEFT_PADDING + imageSize + IMAGE_RIGHT_PADDING ), 
          e.Bounds.Top );

        // Cleanup the brush
        br.Dispose();
  
        // Call the focus rectangle method
        e.DrawFocusRectangle();
      }//end_if

      // Call the base combo box drawitem method
      base.OnDrawItem (e);
    }//protected override onDrawItem()
  }//public class ComboBoxEx : System.Windows.Forms.ComboBox

 /// <summary>
  /// An item of the ComboBoxEx. This class represents items contained in instances of the ComboBoxEx class.
  /// </summary>
  public class ComboBoxExItem
  {
   
    #region Class Members
    private string m_text;
    private int m_imageIndex;
    private System.Drawing.Image m_image;
    private object m_tag;
    private string m_toolTipText;
    #endregion // Class Members

    #region Constructor
    /// <summary>
    /// Initializes the item. The image is null.
    /// </summary>
    public ComboBoxExItem() : this( String.Empty, null, -1) { }

    /// <summary>
    /// Initializes the item. The image is null.
    /// </summary>
    /// <param name="text">The item's text</param>
    public ComboBoxExItem(string text) : this( text, null, -1) { }

    /// <summary>
    /// Initializes the item. The image is null.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="tag">The item's tag</param>
    public ComboBoxExItem(string text, object tag) : this( text, tag, -1 ) { }

    /// <summary>
    /// Initializes the item. The tag is null.
    /// </summary>
    /// <param name="text">The item's text</param>
    /// <param name="imageIndex">The item's image index</param>
    public ComboBoxExItem(string text, int imageIndex) : this( text, null, imageIndex ) { }

    /// <summary>
    /// Initializes the item. The tag is null.
    /// </summary>
    /// <param name="text">The item's text</param>
    /// <param name="image">The item's image</param>
    public ComboBoxExItem(string text, Image image) : this( text, null, image ) { }

    /// <summary>
    /// Initializes the item.
    /// </summary>
    /// <param name="text">The item's text</param>
    /// <param name="tag">The item's tag</param>
    /// <param name="imageIndex">The item's image index</param>
    public ComboBoxExItem(string text, object tag, int imageIndex) 
    { 
      // Text is assigned first, while both fields are null, so ToolTipText starts out equal to
      // Text.
      Text = text;
      Tag = tag;
      ImageIndex = imageIndex;
    } 

    /// <summary>
    /// Initializes the item.
    /// </summary>
    /// <param name="text">The item's text</param>
    /// <param name="tag">The item's tag</param>
    /// <param name="image">The item's image</param>
    public ComboBoxExItem(string text, object tag, Image image) { 
      Text = text;
      Tag = tag;
      ImageIndex = -1;
      Image = image;
    } 
    #endregion // Constructor

    #region Class Properties
    /// <summary>
    /// Gets or sets the item's text.
    /// </summary>
    public string Text
    {
      get
      {
        return m_text;
      }
      set
      {
        // ToolTipText follows Text while the two are equal. Once it is set to something different,
        // later Text changes leave it alone.
        if (m_toolTipText == m_text)
        {
          m_toolTipText = value;
        }
        m_text = value;
      }
    }

    /// <summary>
    /// Gets or sets the item's tool tip text.
    /// </summary>
    public string ToolTipText
    {
      get
      {
        return m_toolTipText;
      }
      set
      {
        m_toolTipText = value;
      }
    }

    /// <summary>
    /// Gets or sets an object with any additional data about the item.
    /// </summary>
    public object Tag
    {
      get
      {
        return m_tag;
      }
      set
      {
        m_tag = value;
      }
    }

    /// <summary>
    /// Gets or sets the index of the image to be displayed for the item.
    /// </summary>
    public int ImageIndex
    {
      get
      {
        return m_imageIndex;
      }
      set
      {
        m_imageIndex = value;
      }
    }

    /// <summary>
    /// Gets or sets an image that will be displayed for the item. Setting this property to something
    /// other than null will also make the value of the ImageIndex property invalid.
    /// </summary>
    public Image Image
    {
      get
      {
        return m_image;
      }
      set
      {
        m_image = value;
      }
    }
    #endregion // Class Properties

    #region Public Methods
    /// <summary>
    /// Gets the value that determines how the item is displayed in the ComboBoxEx.
    /// </summary>
    /// <returns>Displayed string.</returns>
    public override string ToString()
    {
      // ComboBox shows and OnDropDown measures this string, so a null Text draws an empty entry.
      return Text;
    }
    #endregion // Public Methods
  }//public class ComboBoxExItem
}
