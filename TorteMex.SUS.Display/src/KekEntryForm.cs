/*
 * A dialog with one text box and an OK button. The button's DialogResult is OK, so clicking it
 * closes a modally shown form with that result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    public class KekEntryForm : Form
    {
        private string kek = string.Empty;

        private IContainer components = null;
        private MainMenu mainMenu1;
        private TextBox kekTextBox;
        private Label kekLabel;
        private Button okButton;

        public KekEntryForm()
        {
            InitializeComponent();
        }

        public string Kek
        {
            get { return kek; }
        }

        /// <summary>
        /// Kek takes the typed text only here, so closing the form any other way leaves Kek as an
        /// empty string.
        /// </summary>
        private void okButtonClick(object sender, EventArgs e)
        {
            kek = kekTextBox.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KekEntryForm));
            this.mainMenu1 = new MainMenu();
            this.kekTextBox = new TextBox();
            this.kekLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // kekTextBox
            // 
            resources.ApplyResources(this.kekTextBox, "kekTextBox");
            this.kekTextBox.Name = "kekTextBox";
            // 
            // kekLabel
            // 
            resources.ApplyResources(this.kekLabel, "kekLabel");
            this.kekLabel.Name = "kekLabel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.Click += new EventHandler(this.okButtonClick);
            // 
            // KekEntryForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.kekLabel);
            this.Controls.Add(this.kekTextBox);
            this.Menu = this.mainMenu1;
            this.Name = "KekEntryForm";
            this.ResumeLayout(false);
        }
    }
}
