using System;
using System.Drawing;
using System.Windows.Forms;

using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display {

    /// <summary>
    /// Helps to provide basic dragging and scrolling logic for a user control. 
    /// Adds a set of graphical cues in the dragging direction. Handles resize events.
    /// </summary>
    public class ScrollingHelper {

        Control scrollee;
        Graphics screenGraphics;

        Point lastLocation;

        bool scrollableUp;
        bool scrollableDown;
        bool scrollableLeft;
        bool scrollableRight;

        public bool ScrollingEnabled {
            get {
                return scrollingEnabled;
            }
            set {
                scrollingEnabled = value;
            }
        }
        readonly int scrollSensitivity = 0;
        readonly int scrollingIndicatorWidth = 10;
        readonly Color scrollingIndicatorBaseColor = Color.Red;
        bool scrollingEnabled;

        int leftMargin;
        int rightMargin;
        int topMargin;
        int bottomMargin;

        /// <summary>
        /// Construct a new scrolling helper that will provide scrolling logic
        /// for the given Control.
        /// </summary>
        /// <param name="scrollee"></param>
        public ScrollingHelper( Control scrollee ) {
            this.scrollee = scrollee;
            scrollingEnabled = true;
            // make a graphics context that will paint to the screen (granted this
            // could be confusing later, but hell, its a hack anyway).
            screenGraphics = Graphics.FromHdc( Win32.GetDC( IntPtr.Zero ) );

            // Margins must be set before DetermineScrollDirection, since the flags compare child
            // edges against them. The flags in turn decide which indicators
            // RedrawScrollingIndicators paints.
            ResetMargins();
            DetermineScrollDirection();
            RedrawScrollingIndicators();

            scrollee.MouseMove += new MouseEventHandler( ScrolleeMouseMove );
            scrollee.MouseDown += new MouseEventHandler( ScrolleeMouseDown );
            scrollee.Resize += new EventHandler( ScrolleeResize );

            AttachChildControls();
        }

        /// <summary>
        /// Analyze the parent control to determine which directions it is scrollable in.
        /// </summary>
        public void DetermineScrollDirection() {
            //reset the scroll flags
            scrollableUp = false;
            scrollableDown = false;
            scrollableLeft = false;
            scrollableRight = false;

            //analyze the control positions
            Control c;
            foreach( Control control in scrollee.Controls ) {
                c = (Control)control;

                //set the flags as appropriate
                if( c.Top < topMargin ) {
                    scrollableUp = true;
                }
                if( c.Right > scrollee.Width - rightMargin ) {
                    scrollableRight = true;
                }
                if( c.Left < leftMargin ) {
                    scrollableLeft = true;
                }
                if( c.Bottom > scrollee.Height - bottomMargin ) {
                    scrollableDown = true;
                }
            }

            //update all controls 
            foreach( Control control in scrollee.Controls ) {
                c = (Control)control;
                // Update forces any pending paint of each child right away, before the indicators
                // are drawn over the screen.
                c.Update();
            }
        }

        /// <summary>
        /// Redraw the scrolling indicators - this is necessary if the scrolling indicator 
        /// is to be persistent, or these indicators are to be refreshed.
        /// </summary>
        public void RedrawScrollingIndicators() {
            // only draw the indicators in each direction if they are necessary
            if( scrollingEnabled ) {
                if( scrollableLeft ) {
                    DrawLeftIndicator();
                }
                if( scrollableRight ) {
                    DrawRightIndicator();
                }
                if( scrollableDown ) {
                    DrawDownIndicator();
                }
                if( scrollableUp ) {
                    DrawUpIndicator();
                }
            }
        }

        /// <summary>
        /// Attach this and using mouse listeners to all child controls. This is necessary, 
        /// so that dragging controls are handled correctly.
        /// </summary>
        public void AttachChildControls() {
            // Children receive their own mouse events, which the scrollee never sees. Without
            // these handlers, a drag that starts on a child would not scroll. Controls added later
            // are not hooked unless this is called again.
            foreach( Control c in scrollee.Controls ) {
                c.MouseDown += new MouseEventHandler( ControlMouseDown );
                c.MouseMove += new MouseEventHandler( ControlMouseMove );
            }
        }

        /// <summary>
        /// A scrollee may have child controls that are outside the boundaries of the
        /// scrollee... this fixes that. Called whenever a control is added or removed
        /// from the scrollee.
        /// </summary>
        public void ResetMargins() {
            // The margins record the gap between the initial layout and the scrollee's edges.
            // Drags and resizes then keep the controls within that gap. Negative values are
            // clamped to 0.
            leftMargin = GetLeftmostControlLocation();
            if( leftMargin < 0 ) {
                leftMargin = 0;
            }

            //the right margin is a little different.. a positive margin should be zero
            rightMargin = GetRightmostControlLocation() - scrollee.Width;
            if( rightMargin > 0 ) {
                rightMargin = 0;
            }
            else {
                rightMargin = Math.Abs( rightMargin );
            }

            topMargin = GetHighestControlLocation();
            if( topMargin < 0 ) {
                topMargin = 0;
            }

            //the bottom margin is a little different.. a positive margin should be zero
            bottomMargin = GetLowestControlLocation() - scrollee.Height;
            if( bottomMargin > 0 ) {
                bottomMargin = 0;
            }
            else {
                bottomMargin = Math.Abs( bottomMargin );
            }
        }

        /// <summary>
        /// Get the y coordinate of the highest control in this scrollee. 
        /// </summary>
        /// <returns></returns>
        int GetHighestControlLocation() {
            // With no child controls this returns the scrollee's own Bottom, which is measured in
            // the parent's coordinates, while child Tops are measured relative to the scrollee.
            int height = scrollee.Bottom;
            foreach( Control control in scrollee.Controls ) {
                if( control.Top < height ) {
                    height = control.Top;
                }
            }
            return height;
        }

        /// <summary>
        /// Get the x coordinate of the leftmost control in this scrollee.
        /// </summary>
        /// <returns></returns>
        int GetLeftmostControlLocation() {
            // With no child controls this returns the scrollee's Right, in parent coordinates, and
            // callers take that as the leftmost child edge.
            int x = scrollee.Right;
            foreach( Control control in scrollee.Controls ) {
                if( control.Left < x ) {
                    x = control.Left;
                }
            }
            return x;
        }

        /// <summary>
        /// Get the y coordinate of the lowest control in this scrollee.
        /// </summary>
        /// <returns></returns>
        int GetLowestControlLocation() {
            // With no child controls this returns the scrollee's Top, so the lowest edge is
            // measured against a parent-relative value.
            int y = scrollee.Top;
            foreach( Control control in scrollee.Controls ) {
                if( control.Bottom > y ) {
                    y = control.Bottom;
                }
            }
            return y;
        }

        /// <summary>
        /// Get the x coordinate of the rightmost control in this scrollee.
        /// </summary>
        /// <returns></returns>
        int GetRightmostControlLocation() {
            // With no child controls this returns the scrollee's Left, so the rightmost edge falls
            // back to a parent-relative value.
            int x = scrollee.Left;
            foreach( Control control in scrollee.Controls ) {
                if( control.Right > x ) {
                    x = control.Right;
                }
            }
            return x;
        }

        /// <summary>
        /// Scroll all of the controls, relative to the scrollee.
        /// </summary>
        /// <param name="xDistanceToScroll"></param>
        /// <param name="yDistanceToScroll"></param>
        void ScrollControls( int xDistanceToScroll, int yDistanceToScroll ) {
            foreach( Control control in scrollee.Controls ) {
                control.Location = new Point(
                    control.Location.X - xDistanceToScroll,
                    control.Location.Y - yDistanceToScroll
                );
            }
        }

        /// <summary>
        /// Draws the left scrolling indicators.
        /// </summary>
        void DrawLeftIndicator() {
            Rectangle drawingRectangle = GetDrawingRectangle( scrollee );

            // The strip is inset by the indicator width at both ends, so it does not overlap the
            // up and down strips at the corners.
            Rectangle scrollIndicatorRectangle = new Rectangle(
                drawingRectangle.Location.X,
                drawingRectangle.Location.Y + scrollingIndicatorWidth,
                scrollingIndicatorWidth,
                drawingRectangle.Height - 2 * scrollingIndicatorWidth
            );
            int leftmost = GetLeftmostControlLocation();

            // Intensity grows with how far content extends past the left edge. For example, with
            // leftmost -50 and width 200 the alpha is 0.25; values are then held within 0.1 to 1.
            double alphaLevel = (double)Math.Abs( leftmost ) / scrollee.Width;
            alphaLevel = BoundAlphaLevel( alphaLevel );

            Color indicatorColor = AlphaBlend(
                scrollingIndicatorBaseColor,
                scrollee.BackColor,
                alphaLevel
            );

            GradientFill.FillRectangle( screenGraphics, scrollIndicatorRectangle, indicatorColor, scrollee.BackColor, GradientFill.FillDirection.LeftToRight );
        }

        /// <summary>
        /// Draws the right scrolling indicators.
        /// </summary>
        void DrawRightIndicator() {
            Rectangle drawingRectangle = GetDrawingRectangle( scrollee );

            Rectangle scrollIndicatorRectangle = new Rectangle(
                drawingRectangle.Location.X + drawingRectangle.Width - scrollingIndicatorWidth,
                drawingRectangle.Location.Y + scrollingIndicatorWidth,
                scrollingIndicatorWidth,
                drawingRectangle.Height - 2 * scrollingIndicatorWidth
            );

            int rightmost = GetRightmostControlLocation();

            // Measures the distance between the rightmost child edge and the width, as a fraction
            // of the width.
            double alphaLevel = (double)Math.Abs( rightmost - scrollee.Width ) / scrollee.Width;

            alphaLevel = BoundAlphaLevel( alphaLevel );

            Color indicatorColor = AlphaBlend(
                scrollingIndicatorBaseColor,
                scrollee.BackColor,
                alphaLevel
            );

            // The colour arguments are swapped compared with the left strip, so the strongest
            // colour sits on the outer edge.
            GradientFill.FillRectangle( screenGraphics, scrollIndicatorRectangle, scrollee.BackColor, indicatorColor, GradientFill.FillDirection.LeftToRight );
        }

        /// <summary>
        /// Keep the alpha level between 0.1 and 1.
        /// </summary>
        /// <param name="alphaLevel">The alpha level to bound.</param>
        /// <returns>The bounded alpha level.</returns>
        double BoundAlphaLevel( double alphaLevel ) {
            // The 0.1 floor keeps a shown indicator faintly visible even when the overflow is
            // tiny.
            if( alphaLevel > 1 ) {
                alphaLevel = 1;
            }
            else if( alphaLevel < 0.1 ) {
                alphaLevel = 0.1;
            }
            return alphaLevel;
        }

        /// <summary>
        /// Draws the up scrolling indicators.
        /// </summary>
        void DrawUpIndicator() {
            Rectangle drawingRectangle = GetDrawingRectangle( scrollee );

            Rectangle scrollIndicatorRectangle = new Rectangle(
                drawingRectangle.Location.X + scrollingIndicatorWidth,
                drawingRectangle.Location.Y,
                drawingRectangle.Width - 2 * scrollingIndicatorWidth,
                scrollingIndicatorWidth
            );

            int top = GetHighestControlLocation();

            double alphaLevel = (double)Math.Abs( top ) / scrollee.Height;

            alphaLevel = BoundAlphaLevel( alphaLevel );

            Color indicatorColor = AlphaBlend(
                scrollingIndicatorBaseColor,
                scrollee.BackColor,
                alphaLevel
            );

            GradientFill.FillRectangle( screenGraphics, scrollIndicatorRectangle, indicatorColor, scrollee.BackColor, GradientFill.FillDirection.TopToBottom );
        }

        void DrawDownIndicator() {
            Rectangle drawingRectangle = GetDrawingRectangle( scrollee );

            Rectangle scrollIndicatorRectangle = new Rectangle(
                drawingRectangle.Location.X + scrollingIndicatorWidth,
                drawingRectangle.Location.Y + drawingRectangle.Height - scrollingIndicatorWidth,
                drawingRectangle.Width - 2 * scrollingIndicatorWidth,
                scrollingIndicatorWidth
            );

            int bottom = GetLowestControlLocation();

            // This compares against scrollee.Bottom, which is in parent coordinates, while the
            // child Bottom is scrollee-relative.
            double alphaLevel = (double)Math.Abs( bottom - scrollee.Bottom ) / scrollee.Height;

            alphaLevel = BoundAlphaLevel( alphaLevel );

            Color indicatorColor = AlphaBlend(
                scrollingIndicatorBaseColor,
                scrollee.BackColor,
                alphaLevel
            );

            GradientFill.FillRectangle( screenGraphics, scrollIndicatorRectangle, scrollee.BackColor, indicatorColor, GradientFill.FillDirection.TopToBottom );
        }

        Rectangle GetDrawingRectangle( Control control ) {
            // Adds each ancestor's Location to the bounds to get coordinates for the screen
            // context. For example, with Bounds at (10,20) inside a panel at (5,5) on a form at
            // (100,100), the result starts at (115,125).
            Rectangle result = control.Bounds;
            while( control.Parent != null ) {
                result.Offset( control.Parent.Location.X, control.Parent.Location.Y );
                control = control.Parent;
            }
            return result;
        }

        /// <summary>
        /// Blend two different colors by the given amount. Assumes the foreground color
        /// is at 100%, with the background color being the inverse (ie. 1 - the foreground color).
        /// </summary>
        /// <param name="foreground">The color at 100%</param>
        /// <param name="background">The color at 0%</param>
        /// <param name="alphaLevel">The blend level.</param>
        /// <returns></returns>
        Color AlphaBlend( Color foreground, Color background, double alphaLevel ) {
            alphaLevel = BoundAlphaLevel( alphaLevel );

            // This is a linear mix of the two colours per channel. For example, red (255,0,0) over
            // white at 0.25 gives (255,191,191), with fractions truncated.
            int red = (int)( background.R * ( 1 - alphaLevel ) + foreground.R * alphaLevel );
            int green = (int)( background.G * ( 1 - alphaLevel ) + foreground.G * alphaLevel );
            int blue = (int)( background.B * ( 1 - alphaLevel ) + foreground.B * alphaLevel );

            Color returnColor = Color.FromArgb( red, green, blue );
            return returnColor;
        }

        /// <summary>
        /// Handle a resize event by shifting the controls back into view, if necessary.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ScrolleeResize( object sender, EventArgs e ) {
            // An offset of zero means no shift, and the redraw is skipped in that case.
            int newXOffset = 0, newYOffset = 0;

            int rightmost = GetRightmostControlLocation();
            int leftmost = GetLeftmostControlLocation();

            // if the controls are scrollable in the left direction
            if( scrollableLeft ) {
                if( leftmost < leftMargin &&
                    rightmost < scrollee.Width - rightMargin ) {
                    // Takes the smaller shift (the Max of two negatives): either back to the left
                    // margin or just enough to close the gap at the right margin.
                    newXOffset = Math.Max( leftmost - leftMargin, rightmost + rightMargin - scrollee.Width );
                }
            }

            // if the controls are scrollable in the right direction
            if( scrollableRight ) {
                if( leftmost > leftMargin &&
                    rightmost > scrollee.Width - rightMargin ) {
                    // Shifts by the full leftmost position, which places the leftmost control at x
                    // = 0.
                    newXOffset = leftmost;
                }
            }

            int top = GetHighestControlLocation();
            int bottom = GetLowestControlLocation();

            // if the controls are scrollable in the up direction
            if( scrollableUp ) {
                if( top < topMargin &&
                    bottom < scrollee.Height - bottomMargin ) {
                    newYOffset = Math.Max( top - topMargin, bottom + bottomMargin - scrollee.Height );
                }
            }

            // if the controls are scrollable in the down direction
            if( scrollableDown ) {
                if( top > topMargin &&
                    bottom > scrollee.Height - bottomMargin ) {
                    newYOffset = top;
                }
            }

            if( newXOffset != 0 ||
                newYOffset != 0 ) {
                // Order matters here. The controls move first, then the flags are recomputed from
                // the new positions, and only then are the indicators drawn.
                ScrollControls( newXOffset, newYOffset );
                DetermineScrollDirection();
                RedrawScrollingIndicators();
            }
        }

        /// <summary>
        /// Handle a mouse control event (this is necessary to see if the user is trying to 
        /// drag controls around).
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The MouseEventArgs.</param>
        void ControlMouseMove( object sender, MouseEventArgs e ) {
            Control theControl = sender as Control;
            // Child-relative mouse coordinates are shifted by the child's Location into scrollee
            // coordinates. This keeps lastLocation and later deltas in one frame whether the drag
            // starts on a child or on the scrollee. The button is always reported as Left.
            MouseEventArgs adjustedArgs = new MouseEventArgs(
                MouseButtons.Left,
                1,
                e.X + theControl.Location.X,
                e.Y + theControl.Location.Y,
                0
            );
            ScrolleeMouseMove( theControl, adjustedArgs );
        }

        /// <summary>
        /// Handle a mouse control event (this is necessary to see if the user is trying to 
        /// drag controls around).
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The MouseEventArgs.</param>
        void ControlMouseDown( object sender, MouseEventArgs e ) {
            Control theControl = sender as Control;
            // Converted the same way as in ControlMouseMove, so a press on a child sets
            // lastLocation in scrollee coordinates.
            MouseEventArgs adjustedArgs = new MouseEventArgs(
                MouseButtons.Left,
                1,
                e.X + theControl.Location.X,
                e.Y + theControl.Location.Y,
                0
            );
            ScrolleeMouseDown( theControl, adjustedArgs );
        }

        /// <summary>
        /// Mark the mouse down event so that the direction of a mouse move will
        /// be detectable when the mouse starts moving.
        /// </summary>
        /// <param name="sender">The Control that has dragging enabled</param>
        /// <param name="e">The event args</param>
        void ScrolleeMouseDown( object sender, MouseEventArgs e ) {
            lastLocation = new Point( e.X, e.Y );
        }

        /// <summary>
        /// Handle a mouse move event. When these event occur, the scroll indicators
        /// have already been drawn to the screen, the next step is to attempt to scroll
        /// the controls. This code verifies:
        ///     - the drag event is primarily in the vertical or horizontal direction (not both)
        ///     - the control is scrollable in this direction (or these directions)
        ///     - the control will not scroll out of bounds - the controls MUST stay withing the given bounds
        /// In all cases, a standard scrolling event can occur, so the event is allowed (although
        /// it is disallowed if the control is already at its bounds boundary.
        /// </summary>
        /// <param name="sender">The control that is having a mouse move event</param>
        /// <param name="e">The event args</param>
        void ScrolleeMouseMove( object sender, MouseEventArgs e ) {
            // Only the dominant axis of the drag is kept, so a diagonal drag scrolls one way only.
            // On a tie the vertical delta is dropped.
            int deltaX = e.X - lastLocation.X;
            int deltaY = e.Y - lastLocation.Y;
            if( Math.Abs( deltaX ) < Math.Abs( deltaY ) ) {
                deltaX = 0;
            }
            else {
                deltaY = 0;
            }

            int xDistanceToScroll = 0;
            int yDistanceToScroll = 0;

            // With a sensitivity of zero, any movement of one pixel or more counts as a scroll.
            if( scrollableLeft &&
                deltaX < -scrollSensitivity ) {
                int leftmost = GetLeftmostControlLocation();
                xDistanceToScroll = deltaX;
                // Takes the larger of the drag and the room left before the leftmost edge reaches
                // its margin. For example, with leftmost -30, margin 0 and deltaX -50, the scroll
                // becomes -30. ScrollControls subtracts it, so the controls move 30 right and end
                // at the margin.
                if( leftmost - leftMargin > xDistanceToScroll ) {
                    xDistanceToScroll = leftmost - leftMargin;
                }
            }
            else if( scrollableRight &&
                     deltaX > scrollSensitivity ) {

                int rightmost = GetRightmostControlLocation();
                xDistanceToScroll = deltaX;
                // Caps the scroll at the overhang past the right margin. For example, with width
                // 200, rightmost 240, margin 0 and deltaX 60, the scroll becomes 40 and the
                // rightmost edge ends at 200.
                if( rightmost + rightMargin - scrollee.Width < xDistanceToScroll ) {
                    xDistanceToScroll = rightmost + rightMargin - scrollee.Width;
                }
            }

            if( scrollableUp &&
                deltaY < -scrollSensitivity ) {
                int top = GetHighestControlLocation();
                yDistanceToScroll = deltaY;
                // Same clamp as the left case: the scroll never exceeds the distance from the top
                // edge to topMargin.
                if( yDistanceToScroll < top - topMargin ) {
                    yDistanceToScroll = top - topMargin;
                }
            }
            else if( scrollableDown &&
                     deltaY > scrollSensitivity ) {
                int bottom = GetLowestControlLocation();
                yDistanceToScroll = deltaY;
                // Same clamp as the right case, using the bottom overhang past Height minus
                // bottomMargin.
                if( bottom + bottomMargin - scrollee.Height < yDistanceToScroll ) {
                    yDistanceToScroll = bottom + bottomMargin - scrollee.Height;
                }
            }

            // The scroll flags are not recomputed here. They keep their values from construction
            // or the last resize until DetermineScrollDirection runs again.
            ScrollControls( xDistanceToScroll, yDistanceToScroll );
            scrollee.Refresh();

            // set the last location so that the delta is calculated
            // correctly the next time.
            lastLocation = new Point( e.X, e.Y );
        }
    }
}
