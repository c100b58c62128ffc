using System;
using System.Windows.Forms;
using TorteMex.PPS.Core.Contracts;
using System.Drawing;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// User control for displaying a generalized waveform image
    /// </summary>
    public partial class DefaultWaveformUserControl : UserControl
    {
        /// <summary>
        /// Constructor - builds the generalized waveform image according to the map provided in the waveform parameter.
        /// </summary>
        public DefaultWaveformUserControl(IAbstractWaveform waveform)
        {
            if (waveform == null)
            {
                throw new ArgumentNullException("waveform");
            }
            
            // Build the waveform image out of the picture boxes and resize as necessary
            InitializeComponent();

            // Throws InvalidCastException if the waveform does not implement IDisplayable.
            Image image = ((IDisplayable)waveform).FullSizePicture;

            if (image == null)
            {
                throw new ArgumentNullException("waveform.FullSizePicture");
            }


            Size sizeOfImage = Size.Empty;
            // The size is read under a lock on the image, so it cannot interleave with other code
            // locking the same image.
            lock (image)
            {
                sizeOfImage = image.Size;
            }

            m_waveformImage.Image = image;

            // The smaller ratio fits the whole image while keeping its aspect. With the 128x78
            // default and a 256x100 image: 0.5 and 0.78, so 0.5, giving 128x50.
            Double xScale = Convert.ToDouble(this.Width) / Convert.ToDouble(sizeOfImage.Width);
            Double yScale = Convert.ToDouble(this.Height) / Convert.ToDouble(sizeOfImage.Height);
            Double scale = xScale;

            if (yScale < xScale)
                scale = yScale;

            // The picture box fills the control and stretches the image, so the control's size
            // sets the displayed size.
            if (scale != 1.0)
            {
                this.Width = Convert.ToInt32(sizeOfImage.Width * scale);
                this.Height = Convert.ToInt32(sizeOfImage.Height * scale);
            }
        }
    }
}
