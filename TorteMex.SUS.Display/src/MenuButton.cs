using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// User control to show a selectable image and name for entry in the menu.
    /// </summary>
    public class MenuButton : UserControl
    {
        #region Event pass alongs

        /// <summary>
        /// Event to denote navigation has been requested.
        /// </summary>
        public event EventHandler Navigate;

        /// <summary>
        /// Event that denotes the paint operation has completed on the button.
        /// </summary>
        public event EventHandler<PaintEventArgs> PaintOperationComplete;

        #endregion Event pass alongs

        #region Member Variables

        /// <summary>
        /// Relative width of the image on the button.
        /// </summary>
        private double relativeImageWidth;

        /// <summary>
        /// Relative height of the image on the button.
        /// </summary>
        private double relativeImageHeight;

        /// <summary>
        /// Image to be shown on the button.
        /// </summary>
        private Image image;

        /// <summary>
        /// Name of the button.
        /// </summary>
        private String displayText;

        #endregion Member Variables

        #region Properties

        /// <summary>
        /// Property that represents the width of the image as a percentage 
        /// of the maximum possible size that fits on the button.
        /// </summary>
        public double RelativeImageWidth
        {
            get
            {
                return this.relativeImageWidth;
            }
            set
            {
                // A fraction of the button width, not a percentage: 0.5 on a 200 pixel button
                // bounds the image at 100 pixels. Setting it does not repaint; the change shows at
                // the next paint.
                this.relativeImageWidth = value;
            }
        }

        /// <summary>
        /// Property that represents the height of the image as a percentage 
        /// of the maximum possible size that fits on the button.
        /// </summary>
        public double RelativeImageHeight
        {
            get
            {
                return this.relativeImageHeight;
            }
            set
            {
                // A fraction of the button height, read the same way as the width. Setting it does
                // not repaint either.
                this.relativeImageHeight = value;
            }
        }

        /// <summary>
        /// Property that represents the image to be shown on the button.
        /// </summary>
        public Image Image
        {
            get
            {
                return this.image;
            }
            set
            {
                // No repaint is requested here. A null image lets the text use the full height.
                this.image = value;
            }
        }

        /// <summary>
        /// Property that represents the display text for the button.
        /// </summary>
        public String DisplayText
        {
            get
            {
                return this.displayText;
            }
            set
            {
                this.displayText = value;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuButton()
        {
            this.image = TorteMex.SUS.Display.Properties.Resources.HomeImage;
            this.relativeImageHeight = 0.5;
            this.relativeImageWidth = 0.5;
            this.displayText = String.Empty;
            this.InitializeComponent();
        }

        #endregion Constructors

        #region New Methods

        /// <summary>
        /// This method generates navigation events so that the user
        /// will be directed to the window associated with the menu button.
        /// </summary>
        public void PerformNavigation()
        {
            if ( this.Navigate != null )
            {
                this.Navigate( this, new EventArgs() );
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// This method gives the menu button focus.
        /// </summary>
        /// <param name="e">The context for the event.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus( e );
            // The same colour OnPaint picks for a focused button. Refresh repaints at once rather
            // than waiting.
            this.BackColor = Color.LightBlue;
            this.Refresh();
        }

        /// <summary>
        /// This method forces the menu button to lose focus.
        /// </summary>
        /// <param name="e">The context for the event.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus( e );
            // The same colour OnPaint picks for an enabled button. A disabled button is painted
            // DarkGray instead.
            this.BackColor = Color.White;
            this.Refresh();
        }

        /// <summary>
        /// This method paints the image and the display text on 
        /// the menu button when painting occurs.
        /// </summary>
        /// <param name="e">The context for the event.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            int imageBottom = 0;

            if ( this.image != null )
            {
                int maxImageWidth = (int)( this.Width * this.relativeImageWidth );
                int maxImageHeight = (int)( this.Height * this.relativeImageHeight );

                double imageRatio = (double)this.image.Width / this.image.Height;
                // Only the smaller bound is kept, and the other side follows the image's aspect
                // ratio. Example: a 200 by 120 button at 0.5 gives bounds of 100 by 60. Since 100
                // > 60, the height stays 60 and a 4:3 image (ratio 1.33) gets width 80.
                if ( maxImageWidth <= maxImageHeight )
                {
                    maxImageHeight = (int)( maxImageWidth / imageRatio );
                }
                else
                {
                    maxImageWidth = (int)( maxImageHeight * imageRatio );
                }

                // Centred horizontally. The top is fixed at 10% of the height, which is 12 pixels
                // on a 120 pixel button.
                int imageLeft = ( this.Width - maxImageWidth ) / 2;
                int imageTop = (int)( this.Height * 0.1 );

                Rectangle imageRectangle = new Rectangle( imageLeft, imageTop,
                    maxImageWidth, maxImageHeight );
                ImageAttributes attr = new ImageAttributes();

                // The top-left pixel's colour becomes transparent wherever it appears in the
                // image, not only along the border.
                Color transparentColor = this.GetBackgroundColor( this.image );
                attr.SetColorKey( transparentColor, transparentColor );

                e.Graphics.DrawImage( this.image, imageRectangle,
                    0, 0, this.image.Width, this.image.Height, GraphicsUnit.Pixel, attr );

                // The text starts below the image. With no image it uses the whole height.
                imageBottom = imageRectangle.Bottom;
            }

            // A 5% left margin and 90% width leave 5% on the right: 10 and 180 pixels on a 200
            // pixel button.
            int textLeft = (int)( this.Width * 0.05 );
            int textWidth = (int)( this.Width * 0.9 );
            int textHeight = this.Height - imageBottom;
            Rectangle textArea = new Rectangle( textLeft, imageBottom,
                textWidth, textHeight );

            Brush textBrush = null;
            // Focus takes priority over the enabled state. Setting BackColor here repaints only
            // when the value changes, so the colour settles after one pass.
            if ( this.Focused )
            {
                textBrush = new SolidBrush( Color.Black );
                this.BackColor = Color.LightBlue;
            }
            else if ( this.Enabled )
            {
                textBrush = new SolidBrush( Color.Black );
                this.BackColor = Color.White;
            }
            else
            {
                textBrush = new SolidBrush( Color.Gray );
                this.BackColor = Color.DarkGray;
            }

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            // Text stays on one line and may draw past textArea rather than being cut.
            format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

            e.Graphics.DrawString( this.displayText, this.Font, textBrush, textArea, format );

            // Runs after the button's own drawing, so Paint subscribers draw on top.
            base.OnPaint( e );

            if ( this.PaintOperationComplete != null )
            {
                this.PaintOperationComplete( this, e );
            }
        }

        /// <summary>
        /// Override to post an event that tells the parent to raise a paint event on
        /// the button.
        /// </summary>
        /// <param name="e">Arguments associated with the event.</param>
        protected override void OnPaintBackground( PaintEventArgs e )
        {
            base.OnPaintBackground( e );

            // Raised here and again at the end of OnPaint, so subscribers see it twice per
            // repaint.
            if ( this.PaintOperationComplete != null )
            {
                this.PaintOperationComplete( this, e );
            }
        }

        /// <summary>
        /// This method performs re-sizing of the button.
        /// </summary>
        /// <param name="e">The context for the event.</param>
        protected override void OnResize(EventArgs e)
        {
            // Image and text positions scale with size. Without this, only newly exposed areas
            // would repaint.
            this.Invalidate();
            base.OnResize( e );
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Retrieves the background color from an image.
        /// </summary>
        /// <param name="image">Image from which to retrieve the color.</param>
        /// <returns>Color of the top left pixel of the image.</returns>
        private Color GetBackgroundColor( Image image )
        {
            // A new Bitmap is made from the image on every call, which means on every paint.
            using ( Bitmap bitmap = new Bitmap( image ) )
            {
                Color color = bitmap.GetPixel( 0, 0 );
                return color;
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required designer method.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MenuButton));
            this.SuspendLayout();
            // 
            // MenuButton
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "MenuButton";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Flag indicating whether resources are being disposed due to Disposal.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Component Designer generated code 
    }
}
