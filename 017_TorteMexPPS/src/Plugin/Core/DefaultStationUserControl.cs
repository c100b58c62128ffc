using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
  /// <summary>
  /// Draws a station's picture above its friendly name, and rescales both, font included, when
  /// resized.
  /// </summary>
  public class DefaultStationUserControl : UserControl
  {
    public DefaultStationUserControl(IStation station)
    {
      if (station == null)
      {
        throw new ArgumentNullException("station");
      }

      InitializeComponent();
      this.m_friendlyName = station.FriendlyName;

      // Widens the 80 px default to fit the name plus 6 px, keeping the height.
      int nameWidth = MeasureString(this.m_friendlyName, Font);
      nameWidth += 6;

      if (nameWidth > m_lastSize.Width)
      {
        m_lastSize = new Size(nameWidth, m_lastSize.Height);
        // m_zooming is still false, so this resize does not trigger the scaling in OnResize.
        Size = m_lastSize;
      }

      this.m_image = station.FullSizePicture;

      if (this.m_image == null)
      {
        throw new ArgumentNullException("station.FullSizePicture");
      }

      //
      // Calculate rectangles for the picture and friendly name.  Think in terms of a story at the newspaper in which the
      // image and the caption are distinct.
      //
      this.m_imageRect = RectangleF.FromLTRB(0, 0, Width, Height * ((float) (100 - FRIENDLY_NAME_HEIGHT_PERCENT)/100));

      // The caption takes the bottom 20 percent. At 80x80 the image spans 0 to 64 and the caption
      // 64 to 80.
      this.m_friendlyNameRect = RectangleF.FromLTRB(m_imageRect.Left, m_imageRect.Bottom, m_imageRect.Right, Height);
      // Enabled last so that size changes made in the constructor are not treated as zooming.
      this.m_zooming = true;
    }

    private void UpdateSize()
    {
      float padding = 0;
      float iconWidth = 0;

      // Turned off so that setting Size here does not re-enter the scaling in OnResize.
      m_zooming = false;

      // The height follows the scaled caption bottom, so the width-driven factor decides both
      // dimensions. Adding 0.5 rounds to the nearest pixel.
      Size = new Size((int)(Math.Max(m_friendlyNameRect.Right, iconWidth) + 0.5), (int)(m_friendlyNameRect.Bottom + padding + 0.5));
      // Later resizes are scaled relative to this size.
      m_lastSize = Size;

      m_zooming = true;
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      if (this.m_zooming == true)
      {
        // Only width drives the scaling, and the height is then made to match. Example: going from
        // 80 to 120 wide gives factor 1.5, an image rect of 0,0,120,96, a caption from 96 to 120,
        // and a 120x120 control.
        float scalingFactor = ((float)Size.Width) / m_lastSize.Width;

        // Compensate for rounding of width.
        if (scalingFactor != 1.0)
        {
          // Scale the picture rectangle.
          m_imageRect = RectangleF.FromLTRB(
              m_imageRect.Left*scalingFactor,
              m_imageRect.Top*scalingFactor,
              m_imageRect.Right*scalingFactor,
              m_imageRect.Bottom*scalingFactor
              );

          m_friendlyNameRect = RectangleF.FromLTRB(m_imageRect.Left, m_imageRect.Bottom, m_imageRect.Right, m_friendlyNameRect.Bottom*scalingFactor);

          using (Graphics g = CreateGraphics())
          {
            // The font height is scaled in pixels and then converted back to an em size.
            float baseFontHeight = CalculateFontHeight(g, Font, Font.Size);

            // Calculate target pixel size font
            float desiredPxFontHeight = baseFontHeight * scalingFactor;

            // Calculate new em size from desired pixel height
            float emSize = CalculateEmSize(Font, desiredPxFontHeight, g);
            
            // Resize contol font
            Font = new Font(Font.FontFamily, emSize, Font.Style);
          }

          UpdateSize();
        }
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // Make sure image isn't disposed while we are calculating rectangle.
      RectangleF actualImageRect;
      Monitor.Enter(m_image);
      try
      {
        actualImageRect = CalulateImageRectangle(m_imageRect, m_image.Size);
        e.Graphics.DrawImage(m_image, actualImageRect);
      }
      finally
      {
        Monitor.Exit(m_image);
      }

      e.Graphics.DrawString(m_friendlyName, Font, System.Drawing.Brushes.Black, m_friendlyNameRect, new StringFormat
      {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Center
      });

      base.OnPaint(e);
    }

    /// <summary>
    /// Fits the image into rect with its aspect ratio kept, then centers it. Offsets count from
    /// rect's origin, which is 0,0 for m_imageRect. Example: rect 80x64 and image 100x50 give scale
    /// 0.8, so the image is 80x40 at 0,12.
    /// </summary>
    private RectangleF CalulateImageRectangle(RectangleF rect, Size size)
    {
      float imageScaling = Math.Min(rect.Width/size.Width, rect.Height/size.Height);
      RectangleF actualRect = RectangleF.Empty;

      actualRect.Width = size.Width*imageScaling;
      actualRect.Height = size.Height*imageScaling;

      actualRect.X = (rect.Width - actualRect.Width)/2;
      actualRect.Y = (rect.Height - actualRect.Height)/2;

      return (actualRect);
    }

    /// <summary>
    /// Calculates the emSize of the font scaled to a desired height in pixels.
    /// </summary>
    /// <param name="font">The current font.</param>
    /// <param name="desiredPxSize">The desired scaled height in pixels.</param>
    /// <param name="g">A Graphics instance of the font.</param>
    /// <returns>The calculated emSize in points.</returns>
    public static float CalculateEmSize(Font font, float desiredPxSize, Graphics g)
    {

      if (desiredPxSize == 0)
      {
        desiredPxSize = 1;  // Prevent division by zero in binary search algorithm            
      }
      // Binary search to find new size
      float newFontSize = 0;
      float minEmSize = 0;
      float maxEmSize = 10;

      // Obtain a maximum to use with the binary search algorithm
      // that is guaranteed to be larger than the desiredPxSize
      while (CalculateFontHeight(g, font, maxEmSize) < desiredPxSize)
      {
        minEmSize = maxEmSize;
        maxEmSize *= 5;
      }

      // Perform a binary search to find the emSize which will 
      // scale the font to the desired pixel height
      // Variables used to determine if the size can not be scaled any further
      float minDiff = float.MaxValue;

      while (true)
      {
        newFontSize = (maxEmSize + minEmSize) / 2;
        float currentFontHeight = CalculateFontHeight(g, font, newFontSize);
        float diff = Math.Abs(currentFontHeight - desiredPxSize);

        // Check if there are any significant changes.
        // This exists because the margin of error for the estimated new font size can be smaller than the minimum allowable value.
        // This prevents the resizing logic from getting stuck in an infinite loop.
        if (diff < minDiff)
        {
          minDiff = diff;
        }
        else if(maxEmSize - minEmSize < 0.001f)
        {
          break;
        }          

        if (currentFontHeight < desiredPxSize)
        {
          minEmSize = newFontSize;
        }
        else if (currentFontHeight > desiredPxSize)
        {
          maxEmSize = newFontSize;
        }
        else
        {
          break;
        }
      }
      return newFontSize;
    }

    /// <summary>
    /// Returns a the height in pixels using the format: " ".  
    /// 
    /// No matter the font or style, this will return the line height (line spacing) 
    /// including the internal and external leading.
    /// 
    /// Provides a method of testing individual symbol height, unlike common methods of testing both trailing and preceeding space in addition to 
    /// the height of the text.
    /// </summary>
    /// <param name="g">The graphics handle.</param>
    /// <param name="font">The font.</param>
    /// <param name="emSize">An arbitrary em size used to adjust the size of the symbol.</param>
    /// <returns>Returns the height in pixels of the font's line spacing.</returns>
    private static float CalculateFontHeight(Graphics g, Font font, float emSize)
    {
      // Memoize calculation
      if (!s_fontSizeMap.ContainsKey(emSize))
      {
        float value = 0;
        // Em sizes below 1 are recorded as height 0 without measuring.
        if (emSize >= 1)
        {
          using (Font tempFont = new Font(font.FontFamily, emSize, font.Style))
          {
            value = g.MeasureString(" ", tempFont).Height;
          }
        }
        s_fontSizeMap.Add(emSize, value);
      }
      return s_fontSizeMap[emSize];
    }

    /// <summary>
    /// Caption width in whole pixels, used to widen the control in the constructor.
    /// </summary>
    protected virtual int MeasureString(string str, Font font)
    {
      int width = 0;

      width = (int)(TextRenderer.MeasureText(str, font).Width + 0.5);

      return (width);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // DefaultStationUserControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Name = "DefaultStationUserControl";
      this.Size = new System.Drawing.Size(80, 80);
      this.ResumeLayout(false);
    }

    protected RectangleF ImageRect
    {
      get
      {
        return (this.m_imageRect);
      }
    }

    #region Private Member Variables

    private const int FRIENDLY_NAME_HEIGHT_PERCENT = 20;

    Size m_lastSize = new Size(80, 80);
    private Image m_image = null;
    private RectangleF m_imageRect = RectangleF.Empty;
    private RectangleF m_friendlyNameRect = RectangleF.Empty;
    private string m_friendlyName = null;

    private bool m_zooming;

    private System.ComponentModel.IContainer components = null;

    // Dictionary to store calculated font scaling, used to improve performance and decrease resizing error
    private static Dictionary<float, float> s_fontSizeMap = new Dictionary<float, float>();

    #endregion    
  }
}
