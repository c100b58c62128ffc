using System;
using System.Runtime.InteropServices;
using System.Drawing;
using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// This class wraps the Win32 Api gradient fill function.
    /// </summary>
    public sealed class GradientFill
    {
        /// <summary>
        /// This represents the possible gradient fill directions.
        /// </summary>
        public enum FillDirection
        {
            /// <summary>
            /// Gradient fills the items from left to right.
            /// </summary>
            LeftToRight,
            
            /// <summary>
            /// Gradient fills the items from top to bottom.
            /// </summary>
            TopToBottom
        };

        /// <summary>
        /// Fills a rectangle with a gradient it.
        /// </summary>
        /// <param name="gr">The Graphics instance that will do the drawing.</param>
        /// <param name="rc">The rectangle to fill with the gradient.</param>
        /// <param name="startColor">The color to use when filling at the start.</param>
        /// <param name="endColor">The color to fill with in the end.</param>
        /// <param name="fillDir">The direction in which to fill.</param>
        /// <returns>True if the operation succeeded, false if something wrong happened.</returns>
        public static bool FillRectangle( Graphics gr, Rectangle rc,
            Color startColor, Color endColor, FillDirection fillDir )
        {
            // Two vertices span the rectangle: the top-left carries the start colour and the
            // bottom-right the end colour. GRADIENT_RECT(0, 1) refers to them by index.
            Win32.TRIVERTEX[] tv = new Win32.TRIVERTEX[2];
            tv[0] = new Win32.TRIVERTEX( rc.X, rc.Y, startColor );
            tv[1] = new Win32.TRIVERTEX( rc.Right, rc.Bottom, endColor );

            Win32.GRADIENT_RECT[] gr_rect = new Win32.GRADIENT_RECT[]
            {
                new Win32.GRADIENT_RECT( 0, 1 )
            };

            // gr must not be used for drawing until ReleaseHdc below.
            IntPtr hdc = gr.GetHdc();
            
            // fillDir is passed on as the mode number, so the enum order matters: LeftToRight is 0
            // and TopToBottom is 1.
            bool returnValue = Win32.GradientFill( hdc, tv, (uint)tv.Length, gr_rect, 
                (uint)gr_rect.Length, (uint)fillDir );
            System.Diagnostics.Debug.Assert( returnValue, 
                String.Format( "GradientFill failed: {0}", System.Runtime.InteropServices.Marshal.GetLastWin32Error() ) );

            gr.ReleaseHdc( hdc );

            return returnValue;
        }
    }
}
