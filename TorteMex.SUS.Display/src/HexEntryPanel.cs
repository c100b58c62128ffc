/*
 * An on-screen keypad of twenty buttons (0–9, A–F, left, right, delete and backspace) that edits
 * whichever TextBox is assigned to TextField. After the designer layout is built, each button's
 * Tag is set to a Keys value. A click turns that tag into a key, and HandleKeyData raises
 * KeyPressed, then changes the text and caret directly. On resize, the buttons are kept in a grid
 * of two rows by ten columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    public class HexEntryPanel : UserControl
    {
        /// <summary>
        /// Raised before the text is changed, and only while TextField is set, so handlers see the
        /// key and not the edited text.
        /// </summary>
        public event EventHandler<KeyEventArgs> KeyPressed;
        private TextBox textField;
        public TextBox TextField
        {
            get { return textField; }
            set { textField = value; }
        }

        private IContainer components = null;
        private Button zeroButton;
        private Button oneButton;
        private Button twoButton;
        private Button threeButton;
        private Button sevenButton;
        private Button sixButton;
        private Button fiveButton;
        private Button fourButton;
        private Button deleteButton;
        private Button rightButton;
        private Button backspaceButton;
        private Button leftButton;
        private Button fButton;
        private Button eButton;
        private Button dButton;
        private Button cButton;
        private Button bButton;
        private Button aButton;
        private Button nineButton;
        private Button eightButton;

        /// <summary>
        /// SetUpKeyMappings must run after InitializeComponent, because it replaces the designer's
        /// empty-string tags with Keys values; ButtonClick's (Keys) cast cannot unbox a string tag.
        /// </summary>
        public HexEntryPanel()
        {
            InitializeComponent();
            SetUpKeyMappings();
        }

        private void ButtonClick(object sender, EventArgs e)
        {
            Button button = sender as Button;
            Keys keyToEnter = (Keys)button.Tag;
            HandleKeyData(keyToEnter);
        }
        
        /// <summary>
        /// Each button becomes a tenth of the panel's width by half its height. Its grid cell comes
        /// from its current position divided by its current size. For example, a 40x30 button at
        /// (80,30) is in row 1, column 2; after the panel grows to 500x80, it becomes 50x40 at
        /// (100,40). Math.Max keeps each size at least 1, so the next resize never divides by zero.
        /// </summary>
        private void HexEntryPanelResize(object sender, EventArgs e)
        {
            int height = Math.Max(1, this.Height / 2);
            int width = Math.Max(1, this.Width / 10);
            foreach (Control control in Controls)
            {
                if (control is Button)
                {
                    int oldRow = control.Location.Y / control.Height;
                    int oldCol = control.Location.X / control.Width;

                    control.Size = new Size(width, height);

                    control.Location = new Point(oldCol * width, oldRow * height);
                }
            }
        }
        private void SetUpKeyMappings()
        {
            zeroButton.Tag = Keys.D0;
            oneButton.Tag = Keys.D1;
            twoButton.Tag = Keys.D2;
            threeButton.Tag = Keys.D3;
            fourButton.Tag = Keys.D4;
            fiveButton.Tag = Keys.D5;
            sixButton.Tag = Keys.D6;
            sevenButton.Tag = Keys.D7;
            eightButton.Tag = Keys.D8;
            nineButton.Tag = Keys.D9;
            aButton.Tag = Keys.A;
            bButton.Tag = Keys.B;
            cButton.Tag = Keys.C;
            dButton.Tag = Keys.D;
            eButton.Tag = Keys.E;
            fButton.Tag = Keys.F;
            
            rightButton.Tag = Keys.Right;
            leftButton.Tag = Keys.Left;
            deleteButton.Tag = Keys.Delete;
            backspaceButton.Tag = Keys.Back;
        }
        /// <summary>
        /// Does nothing, not even raising the event, when no TextField is assigned. Right and Left
        /// move the caret one place and keep it within 0 to Text.Length. Delete removes the
        /// character after the caret, and Backspace removes the one before it and moves the caret
        /// back. Because assigning Text moves the caret, the position is saved first and restored
        /// afterwards.
        /// </summary>
        private void HandleKeyData(Keys keyToEnter)
        {
            if (this.TextField != null)
            {
                if (KeyPressed != null)
                {
                    KeyPressed(this, new KeyEventArgs(keyToEnter));
                }

                TextField.Focus();
                int tempPosition;
                switch (keyToEnter)
                {
                    case Keys.D0:
                        InsertCharacter('0');
                        break;
                    case Keys.D1:
                        InsertCharacter('1');
                        break;
                    case Keys.D2:
                        InsertCharacter('2');
                        break;
                    case Keys.D3:
                        InsertCharacter('3');
                        break;
                    case Keys.D4:
                        InsertCharacter('4');
                        break;
                    case Keys.D5:
                        InsertCharacter('5');
                        break;
                    case Keys.D6:
                        InsertCharacter('6');
                        break;
                    case Keys.D7:
                        InsertCharacter('7');
                        break;
                    case Keys.D8:
                        InsertCharacter('8');
                        break;
                    case Keys.D9:
                        InsertCharacter('9');
                        break;
                    case Keys.A:
                        InsertCharacter('A');
                        break;
                    case Keys.B:
                        InsertCharacter('B');
                        break;
                    case Keys.C:
                        InsertCharacter('C');
                        break;
                    case Keys.D:
                        InsertCharacter('D');
                        break;
                    case Keys.E:
                        InsertCharacter('E');
                        break;
                    case Keys.F:
                        InsertCharacter('F');
                        break;
                    case Keys.Right:
                        if (TextField.SelectionStart < TextField.Text.Length)
                        {
                            TextField.SelectionStart = TextField.SelectionStart + 1;
                        }
                        break;
                    case Keys.Left:
                        if (TextField.SelectionStart > 0)
                        {
                            TextField.SelectionStart = TextField.SelectionStart - 1;
                        }
                        break;
                    case Keys.Delete:
                        tempPosition = TextField.SelectionStart;
                        if (TextField.SelectionStart < TextField.Text.Length)
                        {
                            // Removes exactly one character at SelectionStart, whatever
                            // SelectionLength is.
                            TextField.Text = TextField.Text.Remove(TextField.SelectionStart, 1);
                            TextField.SelectionStart = tempPosition;
                        }
                        break;
                    case Keys.Back:
                        tempPosition = TextField.SelectionStart;
                        if (tempPosition > 0)
                        {
                            TextField.Text = TextField.Text.Remove(TextField.SelectionStart - 1, 1);
                            TextField.SelectionStart = tempPosition - 1;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Ignores the key once the text has reached MaxLength, even when a selection would be
        /// replaced. Otherwise it removes any selected text, inserts the character at the old
        /// selection start and puts the caret after it. For example, "AB12" with start 1 and length
        /// 2 plus 'F' becomes "AF2" with the caret at 2.
        /// </summary>
        private void InsertCharacter(char charToEnter)
        {
            if (TextField.Text.Length >= TextField.MaxLength)
            {
                // Do Nothing
            }
            else
            {
                int tempPosition = TextField.SelectionStart;
                if (TextField.SelectionLength > 0)
                {
                    TextField.Text = TextField.Text.Remove(TextField.SelectionStart, TextField.SelectionLength);
                }
                TextField.Text = TextField.Text.Insert(tempPosition, charToEnter.ToString());
                TextField.SelectionStart = tempPosition + 1;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes and positions come from the resource file; the grid layout in HexEntryPanelResize
        /// depends on those positions lining up with the button size.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HexEntryPanel));
            this.zeroButton = new Button();
            this.oneButton = new Button();
            this.twoButton = new Button();
            this.threeButton = new Button();
            this.sevenButton = new Button();
            this.sixButton = new Button();
            this.fiveButton = new Button();
            this.fourButton = new Button();
            this.deleteButton = new Button();
            this.rightButton = new Button();
            this.backspaceButton = new Button();
            this.leftButton = new Button();
            this.fButton = new Button();
            this.eButton = new Button();
            this.dButton = new Button();
            this.cButton = new Button();
            this.bButton = new Button();
            this.aButton = new Button();
            this.nineButton = new Button();
            this.eightButton = new Button();
            this.SuspendLayout();
            // 
            // zeroButton
            // 
            resources.ApplyResources(this.zeroButton, "zeroButton");
            this.zeroButton.Name = "zeroButton";
            this.zeroButton.Click += new EventHandler(this.ButtonClick);
            // 
            // oneButton
            // 
            resources.ApplyResources(this.oneButton, "oneButton");
            this.oneButton.Name = "oneButton";
            this.oneButton.Tag = "";
            this.oneButton.Click += new EventHandler(this.ButtonClick);
            // 
            // twoButton
            // 
            resources.ApplyResources(this.twoButton, "twoButton");
            this.twoButton.Name = "twoButton";
            this.twoButton.Tag = "";
            this.twoButton.Click += new EventHandler(this.ButtonClick);
            // 
            // threeButton
            // 
            resources.ApplyResources(this.threeButton, "threeButton");
            this.threeButton.Name = "threeButton";
            this.threeButton.Tag = "";
            this.threeButton.Click += new EventHandler(this.ButtonClick);
            // 
            // sevenButton
            // 
            resources.ApplyResources(this.sevenButton, "sevenButton");
            this.sevenButton.Name = "sevenButton";
            this.sevenButton.Tag = "";
            this.sevenButton.Click += new EventHandler(this.ButtonClick);
            // 
            // sixButton
            // 
            resources.ApplyResources(this.sixButton, "sixButton");
            this.sixButton.Name = "sixButton";
            this.sixButton.Tag = "";
            this.sixButton.Click += new EventHandler(this.ButtonClick);
            // 
            // fiveButton
            // 
            resources.ApplyResources(this.fiveButton, "fiveButton");
            this.fiveButton.Name = "fiveButton";
            this.fiveButton.Tag = "";
            this.fiveButton.Click += new EventHandler(this.ButtonClick);
            // 
            // fourButton
            // 
            resources.ApplyResources(this.fourButton, "fourButton");
            this.fourButton.Name = "fourButton";
            this.fourButton.Click += new EventHandler(this.ButtonClick);
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Tag = "";
            this.deleteButton.Click += new EventHandler(this.ButtonClick);
            // 
            // rightButton
            // 
            resources.ApplyResources(this.rightButton, "rightButton");
            this.rightButton.Name = "rightButton";
            this.rightButton.Tag = "";
            this.rightButton.Click += new EventHandler(this.ButtonClick);
            // 
            // backspaceButton
            // 
            resources.ApplyResources(this.backspaceButton, "backspaceButton");
            this.backspaceButton.Name = "backspaceButton";
            this.backspaceButton.Tag = "";
            this.backspaceButton.Click += new EventHandler(this.ButtonClick);
            // 
            // leftButton
            // 
            resources.ApplyResources(this.leftButton, "leftButton");
            this.leftButton.Name = "leftButton";
            this.leftButton.Tag = "";
            this.leftButton.Click += new EventHandler(this.ButtonClick);
            // 
            // fButton
            // 
            resources.ApplyResources(this.fButton, "fButton");
            this.fButton.Name = "fButton";
            this.fButton.Tag = "";
            this.fButton.Click += new EventHandler(this.ButtonClick);
            // 
            // eButton
            // 
            resources.ApplyResources(this.eButton, "eButton");
            this.eButton.Name = "eButton";
            this.eButton.Tag = "";
            this.eButton.Click += new EventHandler(this.ButtonClick);
            // 
            // dButton
            // 
            resources.ApplyResources(this.dButton, "dButton");
            this.dButton.Name = "dButton";
            this.dButton.Tag = "";
            this.dButton.Click += new EventHandler(this.ButtonClick);
            // 
            // cButton
            // 
            resources.ApplyResources(this.cButton, "cButton");
            this.cButton.Name = "cButton";
            this.cButton.Click += new EventHandler(this.ButtonClick);
            // 
            // bButton
            // 
            resources.ApplyResources(this.bButton, "bButton");
            this.bButton.Name = "bButton";
            this.bButton.Tag = "";
            this.bButton.Click += new EventHandler(this.ButtonClick);
            // 
            // aButton
            // 
            resources.ApplyResources(this.aButton, "aButton");
            this.aButton.Name = "aButton";
            this.aButton.Tag = "";
            this.aButton.Click += new EventHandler(this.ButtonClick);
            // 
            // nineButton
            // 
            resources.ApplyResources(this.nineButton, "nineButton");
            this.nineButton.Name = "nineButton";
            this.nineButton.Tag = "";
            this.nineButton.Click += new EventHandler(this.ButtonClick);
            // 
            // eightButton
            // 
            resources.ApplyResources(this.eightButton, "eightButton");
            this.eightButton.Name = "eightButton";
            this.eightButton.Click += new EventHandler(this.ButtonClick);
            // 
            // HexEntryPanel
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.backspaceButton);
            this.Controls.Add(this.leftButton);
            this.Controls.Add(this.fButton);
            this.Controls.Add(this.eButton);
            this.Controls.Add(this.dButton);
            this.Controls.Add(this.cButton);
            this.Controls.Add(this.bButton);
            this.Controls.Add(this.aButton);
            this.Controls.Add(this.nineButton);
            this.Controls.Add(this.eightButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.rightButton);
            this.Controls.Add(this.sevenButton);
            this.Controls.Add(this.sixButton);
            this.Controls.Add(this.fiveButton);
            this.Controls.Add(this.fourButton);
            this.Controls.Add(this.threeButton);
            this.Controls.Add(this.twoButton);
            this.Controls.Add(this.oneButton);
            this.Controls.Add(this.zeroButton);
            this.Name = "HexEntryPanel";
            resources.ApplyResources(this, "$this");
            this.Resize += new EventHandler(this.HexEntryPanelResize);
            this.ResumeLayout(false);
        }
    }
}
