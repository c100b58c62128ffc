/*
 * A DataGridView with configurable Enter and Tab handling, immediate commit of check box and combo
 * box edits, and a single error indicator drawn by an ErrorProvider on a small panel. The panel is
 * hosted in the grid's parent or grandparent. SetError places it beside the erring row or cell
 * using row heights and column widths, and scroll and resize events move it again from the stored
 * row, column and message. It also copies only the current column's text to the clipboard, keeps
 * the last checked box of a DataGridViewExCheckBoxColumn from being unchecked, clears the
 * selection on a background click, and turns grey while disabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

////////////////////////////////////////////////////////////////////////////////
namespace TorteMex.PPS.UI.Core
////////////////////////////////////////////////////////////////////////////////
{
    ////////////////////////////////////////////////////////////////////////////
    public class DataGridViewEx : DataGridView
    ////////////////////////////////////////////////////////////////////////////
    {
        ////////////////////////////////////////////////////////////////////////
        public DataGridViewEx()
        ////////////////////////////////////////////////////////////////////////
        {
            AllowUserToOrderColumns = false;
            // Users cannot drag row heights, which supports the panel placement's rule that every
            // row is as high as row 0.
            AllowUserToResizeRows = false;
            RowHeadersVisible = false;

            // The panel is not added to the grid here; UpdateErrorProviderPanelParent adds it to a
            // host once the grid has a parent, and its height follows the row template so it spans
            // one row.
            m_errorPanel.Visible = false;
            m_errorPanel.Size = new System.Drawing.Size( 16, RowTemplate.Height );
            // The icon sits at the panel's middle right and does not blink.
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            m_errorProvider.SetIconAlignment( m_errorPanel, ErrorIconAlignment.MiddleRight );
        }

        ////////////////////////////////////////////////////////////////////////
        public DataGridViewExEnterBehavior EnterKeyBehavior
        ////////////////////////////////////////////////////////////////////////
        {
            get
            {
                return m_enterBehavior;
            }

            set
            {
                m_enterBehavior = value;
            }
        }

        ////////////////////////////////////////////////////////////////////////
        public DataGridViewExTabBehavior TabKeyBehavior
        ////////////////////////////////////////////////////////////////////////
        {
            get
            {
                return m_tabBehavior;
            }

            set
            {
                m_tabBehavior = value;
            }
        }

        
        ////////////////////////////////////////////////////////////////////////
        public int FirstEditColumnIndex
        ////////////////////////////////////////////////////////////////////////
        {
            get
            {
                // the -1 checks here are designed to allow grids not to need to set these properties.
                // if they are not set and the computation based off the index passed in is less than -1,
                // Item[Column] will cause an exception, 
                if( m_firstEditColumnIndex < 0 )
                {
                    // An unset (negative) value falls back to the first column, or -1 when there
                    // are no columns, so callers can test >= 0 before indexing Cells.
                    if( ColumnCount <= 0 )
                    {
                        return -1;
                    }

                    return 0;
                }

                return m_firstEditColumnIndex;
            }

            set
            {
                m_firstEditColumnIndex = value;
            }
        }

        ////////////////////////////////////////////////////////////////////////
        public int LastEditColumnIndex
        ////////////////////////////////////////////////////////////////////////
        {
            get
            {
                // An unset value falls back to the last column: 4 with five columns, -1 with none.
                if( m_lastEditColumnIndex < 0 )
                {
                    return ColumnCount - 1;
                }

                return m_lastEditColumnIndex;
            }

            set
            {
                m_lastEditColumnIndex = value;
            }
        }

        ////////////////////////////////////////////////////////////////////////
        protected override bool ProcessDialogKey( Keys keyData )
        ////////////////////////////////////////////////////////////////////////
        {
            // Masking to the key code lets Shift+Enter or Ctrl+Enter count as Enter.
            Keys key = keyData & Keys.KeyCode;

            if( key == Keys.Return )
            {
                switch( m_enterBehavior )
                {
                    // Normal breaks out so the base class handles Enter.
                    case DataGridViewExEnterBehavior.Normal:
                        break;

                    case DataGridViewExEnterBehavior.CommitValue:
                        // Enter is consumed even when validation fails; on success
                        // ValidateParentForm also ends the edit, and the current cell does not
                        // move.
                        ValidateParentForm();
                        return true;

                    case DataGridViewExEnterBehavior.Right:
                        return ProcessRightKey( keyData );

                    case DataGridViewExEnterBehavior.RightAndNextRow:
                        // At the last edit column, move down a row and wrap to the first edit
                        // column; anywhere else act like the Right arrow. Example: edit columns 1
                        // to 3, current cell in column 3 of row 4, goes to column 1 of row 5.
                        if( ( CurrentCell != null ) && ( CurrentCell.ColumnIndex == LastEditColumnIndex ) )
                        {
                            ProcessDownKey( keyData );
                            if( FirstEditColumnIndex >= 0 )
                            {
                                // CurrentRow is read after the move down, so if that move leaves
                                // the row unchanged the jump lands in the first edit column of the
                                // same row.
                                CurrentCell = CurrentRow.Cells[FirstEditColumnIndex];
                            }
                            return true;
                        }
                        else
                        {
                            return ProcessRightKey( keyData );
                        }
                }
            }
            else if( key == Keys.Tab )
            {
                // A Tab that fails form validation is swallowed so focus stays in the grid; a
                // valid one goes on to the base.
                if( !ValidateParentForm() )
                {
                    return true;
                }
            }

            return base.ProcessDialogKey( keyData );
        }

        // fund the Winform that contains the grid and validate it, commit the data if valid.
        ////////////////////////////////////////////////////////////////////////
        protected virtual bool ValidateParentForm()
        ////////////////////////////////////////////////////////////////////////
        {
            // Returns true when no Form is found, so a grid not yet placed on a form neither
            // blocks keys nor ends the edit.
            bool valid = true;
            Control parentForm = this;
            // Walks up the parent chain to the first Form, which may be several containers above
            // the grid.
            while( ( parentForm != null )
                    && !( parentForm is Form ) )
            {
                parentForm = parentForm.Parent;
            }

            if( parentForm != null )
            {
                Form form = (Form)parentForm;
                valid = form.Validate();
                if( valid )
                {
                    // Commits the current edit only after the form's controls have validated.
                    EndEdit();
                }
            }

            return valid;
        }

        ////////////////////////////////////////////////////////////////////////
        protected override bool ProcessDataGridViewKey( KeyEventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            // Repeats the Enter handling of ProcessDialogKey for the grid's own key processing but
            // has no CommitValue case, so with CommitValue, Enter here goes to the base class.
            if( e.KeyCode == Keys.Return )
            {
                switch( m_enterBehavior )
                {
                    case DataGridViewExEnterBehavior.Normal:
                        break;

                    case DataGridViewExEnterBehavior.Right:
                        return ProcessRightKey( e.KeyData );

                    case DataGridViewExEnterBehavior.RightAndNextRow:
                        if( ( CurrentCell != null ) && ( CurrentCell.ColumnIndex == LastEditColumnIndex ) )
                        {
                            ProcessDownKey( e.KeyData );
                            if( FirstEditColumnIndex >= 0 )
                            {
                                CurrentCell = CurrentRow.Cells[FirstEditColumnIndex];
                            }
                            return true;
                        }
                        else
                        {
                            return ProcessRightKey( e.KeyData );
                        }
                }
            }

            return base.ProcessDataGridViewKey( e );
        }

        ////////////////////////////////////////////////////////////////////////
        protected override void OnEditingControlShowing( DataGridViewEditingControlShowingEventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            base.OnEditingControlShowing( e );

            // While editing with NextCellWhenEditing, Tab moves between cells instead of leaving
            // the grid; OnLeave restores standard tabbing.
            if( TabKeyBehavior == DataGridViewExTabBehavior.NextCellWhenEditing )
            {
                StandardTab = false;
            }
        }

        ////////////////////////////////////////////////////////////////////////
        protected override void OnLeave( EventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            base.OnLeave( e );

            if( TabKeyBehavior == DataGridViewExTabBehavior.NextCellWhenEditing )
            {
                // Tab goes back to moving focus to the next control once the grid is left.
                StandardTab = true;
            }
        }

        ////////////////////////////////////////////////////////////////////////
        protected override void OnCurrentCellDirtyStateChanged( EventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            // Committing on the first dirty change makes CellValueChanged fire at once for check
            // boxes and combo boxes instead of when the cell is left. The Ex column is tested
            // first because it derives from DataGridViewCheckBoxColumn. CurrentCell is
            // dereferenced, so it must be set when this runs.
            if( Columns[CurrentCell.ColumnIndex] is DataGridViewExCheckBoxColumn )
            {
                DataGridViewExCheckBoxCell cell = (DataGridViewExCheckBoxCell)CurrentCell;
                if( !cell.Enabled )
                {
                    // A disabled cell has its edited value reset to the stored formatted value
                    // before the commit, so a click on it does not change the value.
                    cell.EditingCellFormattedValue = cell.FormattedValue;
                }
                CommitEdit( DataGridViewDataErrorContexts.Commit );
            }
            else if( Columns[CurrentCell.ColumnIndex] is DataGridViewCheckBoxColumn )
            {
                CommitEdit( DataGridViewDataErrorContexts.Commit );
            }
            else if( Columns[CurrentCell.ColumnIndex] is DataGridViewComboBoxColumn )
            {
                CommitEdit( DataGridViewDataErrorContexts.Commit );
            }

            base.OnCurrentCellDirtyStateChanged( e );
        }

        ////////////////////////////////////////////////////////////////////////
        private void AddErrorProviderPanelToControl( Control control )
        ////////////////////////////////////////////////////////////////////////
        {
            control.Controls.Add( m_errorPanel );
            // Moves the panel to the last index in the host's child collection.
            control.Controls.SetChildIndex( m_errorPanel, control.Controls.Count - 1 );
            // Joining a new host leaves the panel hidden until SetError shows it.
            m_errorPanel.Visible = false;
        }

        ////////////////////////////////////////////////////////////////////////
        private void RemoveErrorProviderPanelFromParent()
        ////////////////////////////////////////////////////////////////////////
        {
            // With no host there is nothing to remove.
            if( m_errorPanel.Parent != null )
            {
                m_errorPanel.Parent.Controls.Remove( m_errorPanel );
            }
        }
        
        ////////////////////////////////////////////////////////////////////////
        private void UpdateErrorProviderPanelParent()
        ////////////////////////////////////////////////////////////////////////
        {
            // Detaches the panel before choosing a new host. The grid's parent must exist and
            // accept children; otherwise the panel stays detached.
            RemoveErrorProviderPanelFromParent();

            // local variable used here to make it
            // crystal clear what we are targeting.
            // this means that:
            //  - if our siblings are read-only that we want to be our own parent.
            //  - otherwise we want our grandparent.
            if( ( this.Parent != null ) 
                && !this.Parent.Controls.IsReadOnly )
            {
                Control targetParent = null;

                // With no grandparent, or one whose child list is read-only, the panel goes into
                // the grid's own parent with no offset. Otherwise it goes into the grandparent,
                // offset by the parent's location because the grid's Location is relative to its
                // parent. Example: parent at (10,40) in the form and grid at (5,5) in the parent
                // put the panel's origin at (15,45) plus its position within the grid.
                if( ( this.Parent.Parent == null ) 
                    || this.Parent.Parent.Controls.IsReadOnly )
                {
                    targetParent = this.Parent;
                    m_errorPanelOffset = new Point( 0, 0 );             // we are on the same level.

                    // we are the parent.
                    // hook up some event handlers.
                    this.Parent.ParentChanged += Parent_ParentChanged;
                }
                else
                {
                    targetParent = this.Parent.Parent;
                    m_errorPanelOffset = new Point( this.Parent.Location.X, this.Parent.Location.Y );

                    // we are on a level below the parent.
                    // hook up some event handlers
                    this.Parent.LocationChanged += Parent_LocationChanged;
                }

                AddErrorProviderPanelToControl( targetParent );
            }
        }

        ////////////////////////////////////////////////////////////////////////
        private void Parent_ParentChanged( object sender, EventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            // Unhooks itself from the parent that raised the event before recomputing, so each
            // parent change re-targets once, and a new hook is added only if the new layout needs
            // one.
            Control c = sender as Control;
            if( c != null )
            {
                c.ParentChanged -= Parent_ParentChanged;
            }
            UpdateErrorProviderPanelParent();
        }

        ////////////////////////////////////////////////////////////////////////
        private void Parent_LocationChanged( object sender, EventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            // our parent changed (location, usually) - adjust our panel
            // accordingly.
            Control c = sender as Control;
            if( c != null )
            {
                // Only the offset is updated; the panel itself moves on the next SetError, scroll
                // or resize.
                m_errorPanelOffset = new Point( c.Location.X, c.Location.Y );
            }
        }

        ////////////////////////////////////////////////////////////////////////
        protected override void OnParentChanged( EventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            // The panel is re-hosted before the base raises ParentChanged to other listeners.
            UpdateErrorProviderPanelParent();
            base.OnParentChanged( e );
        }

        ////////////////////////////////////////////////////////////////////////
        public void ClearError()
        ////////////////////////////////////////////////////////////////////////
        {
            // A null message takes SetError's hide path, and the -1 indexes are not stored.
            SetError( -1, -1, null );
        }

        ////////////////////////////////////////////////////////////////////////
        public void SetError( DataGridViewRow row, string message )
        ////////////////////////////////////////////////////////////////////////
        {
            // Uses the row's index; a null row throws when Index is read.
            SetError( row.Index, message );
        }

        ////////////////////////////////////////////////////////////////////////
        public void SetError( int rowIndex, string message )
        ////////////////////////////////////////////////////////////////////////
        {
            // Column -1 puts the icon at the grid's right edge rather than beside a cell.
            SetError( rowIndex, -1, message );
        }

        ////////////////////////////////////////////////////////////////////////
        public void SetError( DataGridViewCell cell, string message )
        ////////////////////////////////////////////////////////////////////////
        {
            SetError( cell.RowIndex, cell.ColumnIndex, message );
        }

        ////////////////////////////////////////////////////////////////////////
        public void SetError( int rowIndex, int columnIndex, string message )
        ////////////////////////////////////////////////////////////////////////
        {
            // A null or empty message hides the panel and clears the provider text but leaves the
            // stored row, column and message as they were; GetError then returns empty because the
            // panel is hidden.
            if( string.IsNullOrEmpty( message ) )
            {
                m_errorPanel.Visible = false;
                m_errorProvider.SetError( m_errorPanel, string.Empty );
                return;
            }
            
            // When the row is outside the visible rows, UpdateErrorProviderPanelLocation has
            // already set a scroll hint, so the real message is only stored for when the row
            // scrolls into view.
            if( UpdateErrorProviderPanelLocation( rowIndex, columnIndex ) )
            {
                // visible
                UpdateErrorProviderText( message );
            }
            else
            {
                // not visible - remember the message, though.
                m_lastErrorText = message;
            }

            // Shown in both cases: either beside the error or at a grid edge with the hint to
            // scroll.
            m_errorPanel.Visible = true;

            // Stored so that scroll and resize can reposition the panel for the same target.
            m_lastErrorRowIndex = rowIndex;
            m_lastErrorColumnIndex = columnIndex;
        }

        ////////////////////////////////////////////////////////////////////////
        public string GetError()
        ////////////////////////////////////////////////////////////////////////
        {
            // Returns the stored real message while the panel is visible, even when the tooltip
            // currently shows a scroll hint; otherwise returns empty.
            string result = string.Empty;

            if( m_errorPanel.Visible )
            {
                result = m_lastErrorText;
            }

            return result;
        }

        ////////////////////////////////////////////////////////////////////////
        private bool UpdateErrorProviderPanelLocation( int rowIndex, int columnIndex )
        ////////////////////////////////////////////////////////////////////////
        {
            // Every row is assumed to be as high as row 0, or the row template when the grid has no rows.
            int form_RowHeight = ( Rows.Count > 0 ) ? Rows[0].Height : RowTemplate.Height;
            // FirstDisplayedScrollingRowIndex is the top visible row, and the visible count uses
            // integer division, so a partly shown last row is not counted. Example: Height 200,
            // header 23 and rows 22 high give 177 / 22 = 8 rows.
            int form_FirstRowDisplayed_Index = FirstDisplayedScrollingRowIndex;
            int form_RowsVisible_Count = ( Height - ColumnHeadersHeight ) / form_RowHeight;

            // logic for subtracting for scrollbar...
            int totalWidth = 0;
            foreach( DataGridViewColumn column in Columns )
            {
                totalWidth += column.Width;
            }

            // When the summed column widths exceed the grid's width and a horizontal scroll bar is
            // allowed, one row is taken off the count for the bar.
            if( Width < totalWidth )
            {
                // showing horizontal scrollbar
                if( ScrollBars == ScrollBars.Horizontal || ScrollBars == ScrollBars.Both )
                {
                    form_RowsVisible_Count--;
                }
            }
            // end logic for subtracting for scrollbar...

            int form_LastRowDisplayed_Index = form_FirstRowDisplayed_Index + form_RowsVisible_Count - 1;

            bool show = false;
            int y = 0;
            // Example continued: with the first displayed row at 10, the last is 17; row 5 is
            // above the view, row 20 below it, and row 12 is visible.
            if( rowIndex < form_FirstRowDisplayed_Index )
            {
                // Above the view: the panel goes to the grid's top-right corner, and the tooltip
                // shows the hint instead of the message.
                m_errorPanel.Location = new Point( m_errorPanelOffset.X + Location.X + Width - m_errorPanel.Width,
                                                   m_errorPanelOffset.Y + Location.Y );
                UpdateErrorProviderText( "Please scroll up to view the error.", false );
                show = false;
            }
            else if( rowIndex > form_LastRowDisplayed_Index )
            {
                // Below the view: the panel goes to the bottom-right corner, with its bottom on
                // the grid's bottom edge.
                m_errorPanel.Location = new Point( m_errorPanelOffset.X + Location.X + Width - m_errorPanel.Width,
                                                   m_errorPanelOffset.Y + Location.Y + Height - m_errorPanel.Height );
                UpdateErrorProviderText( "Please scroll down to view the error.", false );
                show = false;
            }
            else
            {
                Point rectOffset = Location;
                // Row top in the grid parent's coordinates: row 12 with first row 10, header 23
                // and height 22 gives Location.Y + 23 + 44 = Location.Y + 67.
                y = rectOffset.Y
                    + ColumnHeadersHeight
                    + ( ( rowIndex - form_FirstRowDisplayed_Index ) * form_RowHeight );
                show = true;
            }

            int x = 0;
            if( show )
            {
                // -1 means the whole row, so the panel sits flush with the grid's right edge.
                if( columnIndex == -1 )
                {
                    Point rectOffset = Location;
                    x = rectOffset.X + Width - m_errorPanel.Width;
                    show = true;
                }
                else
                {
                    x = 0;
                    // Sums the widths of columns 0 through columnIndex to reach that column's
                    // right edge, clamps the sum to the grid's width, then steps back two panel
                    // widths so the icon drawn just right of the panel ends up near the cell's
                    // right edge. Example: widths 100, 80 and 60 with column 1 give 180, so x =
                    // Location.X + 180 - 32.
                    for( int col = 0; col <= columnIndex; col++ )
                    {
                        x += Columns[col].Width;
                    }
                    x = Math.Min( Width, x );
                    x += Location.X;
                    x -= ( 2 * m_errorPanel.Width );
                    show = true;
                }
            }

            if( show )
            {
                // The offset converts from the grid parent's coordinates to those of the host,
                // which may be the grandparent.
                m_errorPanel.Location = new Point( m_errorPanelOffset.X + x,
                                                   m_errorPanelOffset.Y + y );
            }

            // True only when the row is visible; callers use false to keep the real message out of
            // the tooltip.
            return show;
        }

        ////////////////////////////////////////////////////////////////////////
        private void UpdateErrorProviderText( string message )
        ////////////////////////////////////////////////////////////////////////
        {
            // The default path also stores the message as the current error text.
            UpdateErrorProviderText( message, true );
        }

        ////////////////////////////////////////////////////////////////////////
        private void UpdateErrorProviderText( string message, bool updateLastErrorText )
        ////////////////////////////////////////////////////////////////////////
        {
            // Goes through ErrorProviderShowLongerTip, which clears and re-sets the provider text
            // so the tooltip takes its new size.
            ErrorProviderShowLongerTip.SetError( m_errorProvider, m_errorPanel, message );

            // Scroll hints and re-shows pass false so they never overwrite the stored message.
            if( updateLastErrorText )
            {
                m_lastErrorText = message;
            }
        }

        ////////////////////////////////////////////////////////////////////////
        protected override void OnScroll( ScrollEventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            base.OnScroll( e );

            // Rows have moved relative to the panel, so it is placed again.
            OnRowPositionChanged();
        }

        ////////////////////////////////////////////////////////////////////////
        protected override void OnSizeChanged( EventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            base.OnSizeChanged( e );

            // A size change alters how many rows fit, so the panel is placed again.
            OnRowPositionChanged();
        }

        ////////////////////////////////////////////////////////////////////////
        private void OnRowPositionChanged()
        ////////////////////////////////////////////////////////////////////////
        {
            // Only a shown error is moved; when its row is back in view the stored message
            // replaces any scroll hint, and out of view the location step sets the hint.
            if( m_errorPanel.Visible )
            {
                if( UpdateErrorProviderPanelLocation( m_lastErrorRowIndex, m_lastErrorColumnIndex ) )
                {
                    UpdateErrorProviderText( m_lastErrorText, false );
                }
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        public override DataObject GetClipboardContent()
        /////////////////////////////////////////////////////////////////////////////////
        {
            // get the text out
            DataObject dataObject = base.GetClipboardContent();
            // The base result can be null, and then it is passed through unchanged.
            if( dataObject != null )
            {
                string text = dataObject.GetText();
                if( !string.IsNullOrEmpty( text ) )
                {
                    // skip to just after the last new line '\n'
                    int lastNewLine = text.LastIndexOf( Environment.NewLine );
                    // Only the last line is used; with no newline the whole text is that line.
                    // Example: rows "a b c" and "d e f", tab separated, with the current cell in
                    // column 1, copy "e".
                    string lastLine = ( lastNewLine < 0 ) ? text : text.Substring( lastNewLine + Environment.NewLine.Length );

                    // grab the column that we want...
                    string[] lineValues = lastLine.Split( '\t' );          // split on tab, so we get each explicit word

                    // restrict ourselves to going to the end of the line
                    if( lineValues.Length > CurrentCell.ColumnIndex )
                    {
                        // The field is chosen by the current cell's column index; an empty field
                        // or a line too short leaves the base text as it is.
                        string textToCopy = lineValues[CurrentCell.ColumnIndex];
                        if( !string.IsNullOrEmpty( textToCopy ) )
                        {
                            // Only the text is replaced, inside the same DataObject the base
                            // built.
                            dataObject.SetText( textToCopy );
                        }

                        // couldn't find text to copy, so just send the whole row.
                    }
                }
            }

            return dataObject;
        }

        /////////////////////////////////////////////////////////////////////////////////
        public bool DisableLastChecked
        /////////////////////////////////////////////////////////////////////////////////
        {
            get
            {
                return disableLastChecked;
            }

            set
            {
                // Read by OnCellValueChanged; when true, the only checked box in a
                // DataGridViewExCheckBoxColumn is disabled so it cannot be unchecked.
                disableLastChecked = value;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        protected override void OnCellValueChanged( DataGridViewCellEventArgs e )
        /////////////////////////////////////////////////////////////////////////////////
        {
            // pass through to the base class AFTER we have done our work
            // this means that the CellValueChanged event is now AFTER we have toggled the
            // checkbox cells.

            base.OnCellValueChanged( e );

            // Runs after the base has raised CellValueChanged, only for data rows, and only when
            // the changed cell is a DataGridViewExCheckBoxCell.
            if( ( e.RowIndex != -1 ) 
                && disableLastChecked
                && Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewExCheckBoxCell )
            {
                int numberChecked = 0;
                DataGridViewExCheckBoxCell checkedCell = null;

                // Counts the checked cells in the changed column and remembers the last one found;
                // with none checked, no cell changes.
                foreach( DataGridViewRow row in Rows )
                {
                    // Assumes every cell in the column is this check box type; a null value
                    // counts as unchecked.
                    DataGridViewExCheckBoxCell cell = (DataGridViewExCheckBoxCell)row.Cells[e.ColumnIndex];

                    // Only a bool true counts, so a CheckState value is treated as unchecked.
                    if( ( cell.Value is bool ) && (bool)cell.Value )
                    {
                        checkedCell = cell;
                        numberChecked++;
                    }
                }

                // we need to enable and disable, depending on what is checked.
                if( numberChecked == 1 
                    && checkedCell.Enabled )
                {
                    // disable the cell that is checked
                    checkedCell.Enabled = false;
                }
                else if( checkedCell != null )
                {
                    // With two or more checked, the first disabled cell that is not always
                    // disabled is enabled again. Example: A is the only checked cell and is
                    // disabled; checking B makes two, so A is re-enabled; unchecking A then leaves
                    // B alone, and B is disabled.
                    foreach( DataGridViewRow row in Rows )
                    {
                        DataGridViewExCheckBoxCell cell = (DataGridViewExCheckBoxCell)row.Cells[e.ColumnIndex];

                        // enable the first cell
                        if( !cell.Enabled && !cell.AlwaysDisabled )
                        {
                            cell.Enabled = true;
                            // Stops after one cell, so each change re-enables at most one.
                            break;
                        }
                    }
                }
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        public bool ClearSelectionWhenBackgroundClicked
        /////////////////////////////////////////////////////////////////////////////////
        {
            get
            {
                return m_clearSelectionWhenBackgroundClicked;
            }

            set
            {
                m_clearSelectionWhenBackgroundClicked = value;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        protected override void OnMouseDown( MouseEventArgs e )
        /////////////////////////////////////////////////////////////////////////////////
        {
            // handle the blank space when clicked to clear selection...
            if( ClearSelectionWhenBackgroundClicked )
            {
                // HitTest reports -1 for both indexes when the click lands on blank grid area.
                DataGridView.HitTestInfo hitTestInfo = HitTest( e.Location.X, e.Location.Y );
                // Validation runs last and only for blank-area clicks; if it fails the selection
                // stays. The base handler runs either way.
                if( ( hitTestInfo.ColumnIndex == -1 )           // we are not over a column
                    && ( hitTestInfo.RowIndex == -1 )           // or a row
                    && ValidateParentForm() )
                {
                    ClearSelection();
                }
            }

            base.OnMouseDown( e );
        }

        /////////////////////////////////////////////////////////////////////////////////
        protected override void OnEnabledChanged( EventArgs e )
        /////////////////////////////////////////////////////////////////////////////////
        {
            // Switches between window colours and grey control colours; the grey branch also hides
            // any error and drops the selection, which enabling does not restore.
            if( Enabled )
            {
                BackgroundColor = SystemColors.Window;
                DefaultCellStyle.ForeColor = SystemColors.ControlText;
                DefaultCellStyle.BackColor = SystemColors.Window;
                ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.ControlText;
            }
            else
            {
                BackgroundColor = SystemColors.Control;
                DefaultCellStyle.ForeColor = SystemColors.GrayText;
                DefaultCellStyle.BackColor = SystemColors.Control;
                ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.GrayText;
                ClearError();
                ClearSelection();
            }

            base.OnEnabledChanged( e );
        }

        /////////////////////////////////////////////////////////////////////////////////
        protected override void OnCurrentCellChanged( EventArgs e )
        /////////////////////////////////////////////////////////////////////////////////
        {
            // if focus is on a combo box column, begin editing immediately
            if( ( CurrentCell != null )
                && ( CurrentCell.ColumnIndex != -1 )
                && Columns[CurrentCell.ColumnIndex] is DataGridViewComboBoxColumn )
            {
                // Starts editing with the text selected as soon as a combo box cell becomes
                // current, so its editor is open without another click.
                BeginEdit( true );
            }

            base.OnCurrentCellChanged( e );
        }

        ////////////////////////////////////////////////////////////////////////
        protected override void OnCellValidating( DataGridViewCellValidatingEventArgs e )
        ////////////////////////////////////////////////////////////////////////
        {
            // this deselects/allows selection of all the
            // text when an invalid value is entered.
            // this begins editing the cell that has the
            // invalid value so that the validation continues...

            base.OnCellValidating( e );

            // Checked after the base has raised CellValidating, so a handler's Cancel is seen;
            // selecting all the text lets the user type over the bad value.
            if( e.Cancel )
            {
                TextBox textBox = EditingControl as TextBox;
                if( textBox != null )
                {
                    textBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// These hold the enums' default values until the properties are set.
        /// </summary>
        protected DataGridViewExEnterBehavior m_enterBehavior;
        protected DataGridViewExTabBehavior m_tabBehavior;

        /// <summary>
        /// Added to every computed panel position: (0,0) when the panel shares the grid's parent,
        /// the parent's location when it lives in the grandparent.
        /// </summary>
        private Point m_errorPanelOffset;
        /// <summary>
        /// Owned by the grid but hosted in its parent or grandparent; the error icon is attached to
        /// it.
        /// </summary>
        private Panel m_errorPanel = new Panel();
        private ErrorProvider m_errorProvider = new ErrorProvider();
        /// <summary>
        /// Target of the last SetError that had a message; -1 until then.
        /// </summary>
        private int m_lastErrorRowIndex = -1;
        private int m_lastErrorColumnIndex = -1;
        /// <summary>
        /// The last real message, never a scroll hint.
        /// </summary>
        private string m_lastErrorText = string.Empty;
        
        /// <summary>
        /// Negative means unset, and the properties then fall back to the first and last column.
        /// </summary>
        protected int m_firstEditColumnIndex = -1;
        protected int m_lastEditColumnIndex = -1;

        private bool disableLastChecked = false;

        private bool m_clearSelectionWhenBackgroundClicked = false;
    }
}
