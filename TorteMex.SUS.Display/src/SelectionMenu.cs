using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
  /// <summary>
  /// Lays out child buttons in a two-column grid, two rows per visible page, and scrolls by moving
  /// the children rather than by a scroll bar. Children count as off-page when their Top or Bottom
  /// lies outside this control's own Top/Bottom.
  /// </summary>
  public class SelectionMenu : ContentWindowItem
  {
    protected Control lastFocusedControl;
    private int lastMouseYLocation;
    private int lastMouseXLocation;
    private bool justGotFocus;
    private bool firstPaint = true;
    private static readonly Double RelativeButtonWidth = 1.0 / 2.0;
    private static readonly Double RelativeButtonHeight = 1.0 / 2.0;

    private System.ComponentModel.IContainer components = null;

    public SelectionMenu()
    {
      // Standard initialization stuff
      //
      // NOTE: SelectionMenu has to be in the toplevel controls list
      // or else the font will not be properly inherited by the
      // children buttons.
      InitializeComponent();

      // Initialization 
      lastFocusedControl = new Control();
      justGotFocus = false;
    }

    protected void ButtonEnabledChanged(object sender, EventArgs e)
    {
      Control caller = sender as Control;
      // Disabled buttons are greyed by background; the arrow colour, derived from BackColor,
      // follows this change.
      if (caller.Enabled == true)
      {
        // White, the colour MenuButton paints an enabled button: a transparent button paints this
        // menu behind it, whose OnPaint refreshes every button again, without end.
        caller.BackColor = Color.White;
      }
      else
      {
        caller.BackColor = Color.LightGray;
      }
    }

    protected void ButtonMouseUpHandler(Object sender, MouseEventArgs e)
    {
      foreach (Control c in this.Controls)
      {
        MenuButton mb = c as MenuButton;
        if (mb != null && mb.Focused)
        {
          lastFocusedControl = mb;
          break;
        }
      }
    }

    protected void ButtonClickHandler(Object sender, EventArgs e)
    {
      foreach (Control c in this.Controls)
      {
        MenuButton mb = c as MenuButton;
        if (mb != null && mb.Focused)
        {
          // The wait cursor is shown while PerformNavigation runs and reset afterward; an
          // exception from it leaves the wait cursor shown.
          Cursor.Current = Cursors.WaitCursor;
          Cursor.Show();

          mb.PerformNavigation();
          lastFocusedControl = mb;

          Cursor.Current = Cursors.Default;
          Cursor.Show();
          break;
        }
      }
    }

    protected void ButtonMouseMoveHandler(Object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
        return;

      Control caller = sender as Control;
      // Mouse coordinates come relative to the pressed button; adding its Location turns them into
      // this control's coordinates, matching ButtonMouseDownHandler.
      int currXLocation = e.X + caller.Location.X;
      int currYLocation = e.Y + caller.Location.Y;

      Boolean foundButtonAboveCurrRect = false;
      Boolean foundButtonBelowCurrRect = false;

      // We would like to designate controls above and below
      // the currently shown menu grid thereby allowing
      // for smoother keypad and mouse use...
      //
      // The code below checks above and below the current
      // menu grid for controls. A boolean is set to true if 
      // a singe control is found in those regions. This 
      // boolean is used later on in the code to aid in 
      // the determination of when the user is pressing
      // up and down.
      foreach (Object o in this.Controls)
      {
        Control ctrl = (Control)o;
        if (ctrl.Top < 0)
        {
          foundButtonAboveCurrRect = true;
        }
        if (ctrl.Bottom > this.Height)
        {
          foundButtonBelowCurrRect = true;
        }
      }

      // Using the Y location of the mouse pointer, and 
      // the y location when the mouse button was first
      // pressed, we determine if the user is moving the
      // mouse pointer down or up.
      //
      // To limit the sensitivity a bit, there is a
      // constant in the code which is used to determine
      // how much offset is needed. This offset is a
      // percentage of the height of the current menu grid.
      // If the mouse pointer moves down by one third
      // of the height of the current menu grid, then
      // the user Wants to move down by one row in the
      // grid. Similarly, if the mouse pointer moves up
      // by one third of the height of the current menu
      // grid, then the user wants to move up by one row.
      int yOffset = currYLocation - lastMouseYLocation;
      // A drag of a third of the height counts as one row; with Height 300, a move of more than 99
      // pixels steps once. The anchor is then reset so a longer drag steps again.
      int maxYOffset = (int)(this.Height * 0.33);
      Control currentFocusControl = null;
      foreach (Object o in this.Controls)
      {
        Control c = (Control)o;
        if (c.Focused)
        {
          currentFocusControl = c;
          break;
        }
      }

      Boolean offsetGreaterThanMax = (yOffset > maxYOffset);
      Boolean offsetLessThanOppositeMax = (yOffset < -maxYOffset);
      if (currentFocusControl != null)
      {
        if (offsetGreaterThanMax)
        {
          MoveFocusDown(currentFocusControl);
          lastMouseYLocation = currYLocation;
        }
        else if (offsetLessThanOppositeMax)
        {
          MoveFocusUp(currentFocusControl);
          lastMouseYLocation = currYLocation;
        }
        else
        {
        }
      }

      // Scrolling also requires rows beyond the page, so dragging past the first or last row moves
      // focus but never the grid.
      if (foundButtonBelowCurrRect && offsetGreaterThanMax)
      {
        ScrollDown();
      }
      else if (foundButtonAboveCurrRect && offsetLessThanOppositeMax)
      {
        ScrollUp();
      }
      else
      {
      }

      int xOffset = currXLocation - lastMouseXLocation;
      int maxXOffset = (int)(this.Width * 0.25);
      // Horizontal choice uses only which half of the menu the pointer is over, not the drag
      // distance. Pointing at the exact middle moves neither way.
      Boolean mouseMovedToRight = (currXLocation > this.Width / 2);
      Boolean mouseMovedToLeft = (currXLocation < this.Width / 2);

      if (currentFocusControl != null)
      {
        if (mouseMovedToRight)
        {
          MoveFocusRight(currentFocusControl);
          lastMouseXLocation = currXLocation;
        }
        else if (mouseMovedToLeft)
        {
          MoveFocusLeft(currentFocusControl);
          lastMouseXLocation = currXLocation;
        }
        else
        {
        }
      }
    }

    /// <summary>
    /// Records the drag anchor that ButtonMouseMoveHandler measures from.
    /// </summary>
    protected void ButtonMouseDownHandler(Object sender, MouseEventArgs e)
    {
      Control caller = sender as Control;
      caller.Focus();

      lastMouseXLocation = e.X + caller.Location.X;
      lastMouseYLocation = e.Y + caller.Location.Y;
    }

    protected void ButtonKeyUpHandler(Object sender, KeyEventArgs e)
    {
      MenuButton caller = sender as MenuButton;
      switch (e.KeyData)
      {
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
          HandlePCNavigation(sender, e);
        break; 
        // Return on a MenuButton runs its navigation directly, without the wait cursor used on
        // click.
        case Keys.Return:
        if (caller != null)
        {
            caller.PerformNavigation();
        }
        break;
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // Handlers are attached on the first paint, not in the constructor, so that buttons added
      // after construction are included and the font has been inherited by then. Buttons added
      // after the first paint get no handlers.
      if(firstPaint)
      {
        firstPaint = false;
        // Finish off the initialization of this class, but first pass
        // through the paint method so that the font has a chance to
        // be inherited.
        foreach (Control c in this.Controls)
        {
          if (c is MenuButton)
          {
            MenuButton btn = (MenuButton)c;
            btn.MouseUp += ButtonMouseUpHandler;
            btn.MouseMove += ButtonMouseMoveHandler;
            btn.MouseDown += ButtonMouseDownHandler;
            btn.KeyUp += ButtonKeyUpHandler;
            btn.EnabledChanged += ButtonEnabledChanged;
            btn.Click += ButtonClickHandler;
            btn.PaintOperationComplete += ButtonPaintEventCompleteHandler;
          }
        }
      }

      // Draw horizontal and vertical lines used to divide the menu grid into 4 cells
      Point p1 = new Point((int)(this.ClientSize.Width * RelativeButtonWidth), this.Top);
      Point p2 = new Point((int)(this.ClientSize.Width * RelativeButtonWidth), this.Bottom);
      Point p3 = new Point(this.Left, (int)(this.Height * RelativeButtonHeight));
      Point p4 = new Point(this.Right, (int)(this.Height * RelativeButtonHeight));
      Pen pen = new Pen(Color.Black);
      pen.Width = 1;
      e.Graphics.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
      e.Graphics.DrawLine(pen, p3.X, p3.Y, p4.X, p4.Y);
      pen.Dispose();

      // Redraw the controls
      foreach (Control c in this.Controls)
      {
        // Refreshing each child makes it repaint, which raises PaintOperationComplete and redraws
        // the corner arrows after any scroll.
        c.Refresh();
      }

      base.OnPaint(e);
    }

    /// <summary>
    /// Draws a small triangle in a corner of a visible button when more rows lie beyond the page:
    /// bottom corners when rows are below, top corners when rows are above.
    /// </summary>
    protected void ButtonPaintEventCompleteHandler(object sender, PaintEventArgs e)
    {
      MenuButton caller = sender as MenuButton;

      Boolean foundButtonAboveCurrRect = false;
      Boolean foundButtonBelowCurrRect = false;

      foreach (Control c in this.Controls)
      {
        if (c.Top < 0)
        {
          foundButtonAboveCurrRect = true;
        }

        if (c.Bottom > this.Height)
        {
          foundButtonBelowCurrRect = true;
        }
      }

      Double pointerArrowFillPercentage = 0.40;
      Point[] pointerArrowArray = new Point[3];
      Point midpointCurrControl = new Point(caller.Location.X + caller.Width / 2,
                                            caller.Location.Y + caller.Height / 2);
      // The arrow colour is the button colour blended 40% toward black; a white background (255)
      // gives 153 per channel.
      int r = (int)(((caller.BackColor.R) * (1.0 - pointerArrowFillPercentage)) + (Color.Black.R * pointerArrowFillPercentage));
      int g = (int)(((caller.BackColor.G) * (1.0 - pointerArrowFillPercentage)) + (Color.Black.G * pointerArrowFillPercentage));
      int b = (int)(((caller.BackColor.B) * (1.0 - pointerArrowFillPercentage)) + (Color.Black.B * pointerArrowFillPercentage));
      Color pointerColor = Color.FromArgb(r, g, b);
      Brush pointerBrush = new SolidBrush(pointerColor);

      // Draw lower left and lower right pointers
      if (foundButtonBelowCurrRect)
      {
        // Cells are told apart by the button's centre against the halves of this control. A centre
        // outside the visible page matches none and gets no arrow.
        Boolean isLower = midpointCurrControl.X > this.Width/2 &&
          (midpointCurrControl.Y > this.Height/2 && midpointCurrControl.Y < this.Height);
        
        Boolean isLowerLeft = midpointCurrControl.X < this.Width/2 &&
          (midpointCurrControl.Y > this.Height/2 && midpointCurrControl.Y < this.Height);
        
        if (isLower)
        {
          pointerArrowArray[0].X = 0;
          pointerArrowArray[0].Y = (int)(caller.Height * 0.9);
          pointerArrowArray[1].X = (int)(caller.Width * 0.1);
          pointerArrowArray[1].Y = (int)(caller.Height * 0.9);
          pointerArrowArray[2].X = 0;
          pointerArrowArray[2].Y = (int)(caller.Height);
          e.Graphics.FillPolygon(pointerBrush, pointerArrowArray);
        }
        else if (isLowerLeft)
        {
          pointerArrowArray[0].X = (int)(caller.Width);
          pointerArrowArray[0].Y = (int)(caller.Height * 0.9);
          pointerArrowArray[1].X = (int)(caller.Width * 0.9);
          pointerArrowArray[1].Y = (int)(caller.Height * 0.9);
          pointerArrowArray[2].X = (int)(caller.Width);
          pointerArrowArray[2].Y = (int)(caller.Height);
          e.Graphics.FillPolygon(pointerBrush, pointerArrowArray);
        }
      }

      // Draw upper left and upper right pointers
      if (foundButtonAboveCurrRect)
      {
        Boolean isUpper = midpointCurrControl.X > this.Width/2 &&
          (midpointCurrControl.Y < this.Height/2 && midpointCurrControl.Y > 0);
        
        Boolean isUpperLeft = midpointCurrControl.X < this.Width/2 &&
          (midpointCurrControl.Y < this.Height/2 && midpointCurrControl.Y > 0);
        
        if (isUpper)
        {
          pointerArrowArray[0].X = 0;
          pointerArrowArray[0].Y = (int)(caller.Height * 0.1);
          pointerArrowArray[1].X = (int)(caller.Width * 0.1);
          pointerArrowArray[1].Y = (int)(caller.Height * 0.1);
          pointerArrowArray[2].X = 0;
          pointerArrowArray[2].Y = 0;
          e.Graphics.FillPolygon(pointerBrush, pointerArrowArray);
        }
        if (isUpperLeft)
        {
          pointerArrowArray[0].X = (int)(caller.Width);
          pointerArrowArray[0].Y = (int)(caller.Height * 0.1);
          pointerArrowArray[1].X = (int)(caller.Width * 0.9);
          pointerArrowArray[1].Y = (int)(caller.Height * 0.1);
          pointerArrowArray[2].X = (int)(caller.Width);
          pointerArrowArray[2].Y = 0;
          e.Graphics.FillPolygon(pointerBrush, pointerArrowArray);
        }
      }

      // Focus returns to the last used button only after a paint, since OnGotFocus only sets the
      // flag here.
      if (justGotFocus)
      {
        lastFocusedControl.Focus();
        justGotFocus = false;
      }
      pointerBrush.Dispose();
    }

    /// <summary>
    /// The base OnGotFocus is not called, so GotFocus subscribers on this control are not raised.
    /// </summary>
    protected override void OnGotFocus(EventArgs e)
    {
      justGotFocus = true;
    }

    private void HandlePCNavigation(Object sender, KeyEventArgs e)
    {
      // Arrow keys only scroll: focus is moved by the buttons' own default key handling, and the
      // page scrolls one row once the focused button lies outside the visible area.
      Control caller = sender as Control;
      if (caller.Top < 0)
      {
        ScrollUp();
      }
      else if (caller.Bottom > this.Height)
      {
        ScrollDown();
      }
    }

    private void HandleNavigation(Object sender, KeyEventArgs e)
    {
      Control caller = sender as Control;
      Boolean foundButtonBelowCurrRect = false;
      Boolean foundButtonAboveCurrRect = false;

      // We would like to designate controls above and below
      // the currently shown menu grid thereby allowing
      // for smoother keypad and mouse use...
      //
      // The code below checks above and below the current
      // menu grid for controls. A boolean is set to true if
      // a singe control is found in those regions. This
      // boolean is used later on in the code to aid in
      // the determination of when the user is pressing
      // up and down.
      foreach (Object o in this.Controls)
      {
        Control ctrl = (Control)o;
        if (ctrl.Top < this.Top)
        {
          foundButtonAboveCurrRect = true;
        }
        if (ctrl.Bottom > this.Bottom)
        {
          foundButtonBelowCurrRect = true;
        }
      }

      switch (e.KeyData)
      {
        case Keys.Left:
          MoveFocusLeft(caller);
        break;
        case Keys.Right:
          MoveFocusRight(caller);
        break;
        case Keys.Down:
          MoveFocusDown(caller);
        if(foundButtonBelowCurrRect)
        {
          ScrollDown();
        }
        break;
        case Keys.Up:
          MoveFocusUp(caller);
        if(foundButtonAboveCurrRect)
        {
          ScrollUp();
        }
        break;
      }
    }

    private void SelectionMenuResize(object sender, EventArgs e)
    {
      // This class listens on its own resize event so that it
      // knows when to reconfigure itself. This class should be as generic as
      // possible (i.e. re usable in many other Menu screens...
      int buttonWidth = (int)(this.ClientSize.Width * RelativeButtonWidth - 1);
      int buttonHeight = (int)(this.Height * RelativeButtonHeight - 1);

      SuspendLayout();

      // Automatically resize all of the buttons
      for (int i = 0; i < this.Controls.Count; ++i)
      {
        // Every child is sized to one cell whether or not it is a MenuButton, so only grid buttons
        // should be added.
        this.Controls[i].Size = new Size(buttonWidth, buttonHeight);
      }
      // Automatically reposition buttons
      for (int i = 0; i < this.Controls.Count; ++i)
      {
        // Index i goes to column i % 2 and row i / 2, so Controls order decides placement; with a
        // 200x100 client, index 3 lands at (101, 51). The +1 and the -1 in the size leave a
        // one-pixel gap for the divider lines.
        this.Controls[i].Location = new Point((i % 2) * (int)(this.ClientSize.Width * RelativeButtonWidth) + 1,
                                              (i / 2) * (int)(this.Height * RelativeButtonHeight) + 1);
      }
      Invalidate();
      ResumeLayout(true);

    }

    private void MoveFocusLeft(Control currentControl)
    {
      // Focus the first control to the left of the current control
      // if such a control exists. 
      foreach (Control c in this.Controls)
      {
        // Rows are matched by exact Location.Y, so both cells of a row must stay on the same Y, as
        // SelectionMenuResize places them.
        if (c.Location.X < currentControl.Location.X
            && c.Location.Y == currentControl.Location.Y)
        {
          c.Focus();
          break;
        }
      }
    }

    private void MoveFocusRight(Control currentControl)
    {
      // Focus the first control to the right of the current control
      // if such a control exists
      foreach (Control c in this.Controls)
      {
        if (c.Location.X > currentControl.Location.X
            && c.Location.Y == currentControl.Location.Y)
        {
          c.Focus();
          break;
        }
      }
    }

    private void MoveFocusUp(Control currentControl)
    {
      // Find the index of the Control in the controls list
      foreach (Control button in currentControl.Parent.Controls)
      {
        if (currentControl.Equals(button))
        {
          // Now that we know the index of the button, focus control i - 2
          // hopefully all of the controls are known to escape index out
          // of range errors...
          foreach (Control button2 in currentControl.Parent.Controls)
          {
            // Mirrors MoveFocusDown: the button two TabIndex steps lower is the one directly
            // above. On the top row no match exists and focus stays put.
            if (button2.TabIndex == button.TabIndex - 2)
            {
              button2.Focus();
              break;
            }
          }
        }
      }
    }

    private void MoveFocusDown(Control currentControl)
    {
      // Find the index of the Control in the controls list
      Boolean focused = false;
      Boolean ctrl = true; 
      Boolean alt = true; 
      Boolean shift = false; 
      Boolean wrap = false;

      foreach (Control button in this.Controls)
      {
        if (currentControl.Equals(button))
        {
          // Now that we know the index of the button, focus control i + 2
          // hopefully all of the controls are known to escape index out
          // of range errors...
          foreach (Control button2 in this.Controls)
          {
            // Moving down relies on TabIndex running in Controls order, two per row; the button
            // whose TabIndex is two higher sits directly below.
            if (button2.TabIndex == button.TabIndex + 2)
            {
              button2.Focus();
              focused = true;
              break;
            }
          }
          // With an odd count the last row holds one button in the left column, so when nothing
          // lies straight below, focus moves on through tab order instead.
          if (!focused && ((this.Controls.Count % 2) == 1))
          {
            this.SelectNextControl(currentControl, ctrl, alt, shift, wrap);
          }
          break;
        }
      }
    }

    private void ScrollUp()
    {
      // Half the height is one grid row, matching RelativeButtonHeight, so one scroll shifts the
      // grid by exactly one row.
      int scrollOffset = (int)(this.Height * 0.5);
      foreach (Control c in this.Controls)
      {
        Point p = new Point(c.Location.X, c.Location.Y + scrollOffset);
        c.Location = p;
      }
      Invalidate();
    }

    private void ScrollDown()
    {
      int scrollOffset = (int)(this.Height * 0.5);
      foreach (Control c in this.Controls)
      {
        Point p = new Point(c.Location.X, c.Location.Y - scrollOffset);
        c.Location = p;
      }
      Invalidate();
    }

    private void ScrollOnFocusOffScreen()
    {
      foreach (Control c in this.Controls)
      {
        if (c.Focused)
        {
          // Tests against the parent's position and height, so it assumes the parent is the page
          // this menu scrolls within.
          if ((c.Top + c.Parent.Location.Y) < 0)
          {
            ScrollUp();
          }
          else if ((c.Bottom + c.Parent.Location.Y) > c.Parent.Height)
          {
            ScrollDown();
          }
          else
          {
          }
        }
      }
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
            // 
            // SelectionMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "SelectionMenu";
            this.Resize += new System.EventHandler(this.SelectionMenuResize);
            this.ResumeLayout(false);

    }
    #endregion  
  }
}
