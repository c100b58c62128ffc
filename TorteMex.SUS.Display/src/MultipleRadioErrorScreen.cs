using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.Radio;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// UI element that is used to inform the user that an error has occurred
    /// caused by the multiple connected radios condition.
    /// </summary>
    public class MultipleRadioErrorScreen : ContentWindowItem
    {
        #region Member Variables

        /// <summary>
        /// Reference to the one and only radio manager for the system.
        /// </summary>
        private RadioManager radioManager = RadioManager.GetInstance();
        
        #endregion

        #region Construction and Disposal

        /// <summary>
        /// Constructor.
        /// </summary>
        public MultipleRadioErrorScreen()
        {
            this.InitializeComponent();

            // Both pictures show the same status image.
            this.radioOnePictureBox.Image = Properties.Resources.StatusImage;
            this.radioTwoPictureBox.Image = Properties.Resources.StatusImage;
        }

        #endregion

        #region Overridden methods and virtual operations

        /// <summary>
        /// Override to determine whether its ok to close the current screen
        /// in the parent window.
        /// </summary>
        /// <returns>Flag indicating whether its ok to remove this window.</returns>
        public override bool OKToRemoveItem()
        {
            // The radio manager is read at each call, so the answer changes as radios are
            // connected or removed. Removal is refused while it still reports multiple radios.
            return (this.radioManager.ListValidity != RadioListValidity.MultipleRadios);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the event that occurs when the OK button is clicked.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Arguements associated with this event.</param>
        private void OkButtonClick( object sender, System.EventArgs e )
        {
            // OK only asks to navigate up. Whether the screen may go is reported by
            // OKToRemoveItem.
            this.TryToRemoveThisScreen();
        }

        /// <summary>
        /// Handles the event that occurs when the lower panel is
        /// resized.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Arguements associated with this event.</param>
        private void LowerPanelResize( object sender, System.EventArgs e )
        {
            // Center the OK button in the lower panel
            this.okButton.Location = new Point( this.lowerPanel.Width / 2 - this.okButton.Width / 2,
                this.okButton.Location.Y );
        }

        /// <summary>
        /// Pass-along to remove this window from the screen.
        /// </summary>
        public void TryToRemoveThisScreen()
        {
            // The same request the OK button makes.
            this.FireNavigateEvent( NavigationLocation.Up );
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.PictureBox radioTwoPictureBox;
        private System.Windows.Forms.Label multipleRadiosLabel;
        private System.Windows.Forms.Label userInstructionsLabel;
        private System.Windows.Forms.PictureBox radioOnePictureBox;
        private System.Windows.Forms.Panel lowerPanel;
        private System.Windows.Forms.Panel upperPanel;
        private System.Windows.Forms.Panel mainPanel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Flag indicating whether resources are being disposed due to Disposal.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required designer method.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultipleRadioErrorScreen));
            this.okButton = new System.Windows.Forms.Button();
            this.radioTwoPictureBox = new System.Windows.Forms.PictureBox();
            this.multipleRadiosLabel = new System.Windows.Forms.Label();
            this.userInstructionsLabel = new System.Windows.Forms.Label();
            this.radioOnePictureBox = new System.Windows.Forms.PictureBox();
            this.lowerPanel = new System.Windows.Forms.Panel();
            this.upperPanel = new System.Windows.Forms.Panel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.lowerPanel.SuspendLayout();
            this.upperPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // radioTwoPictureBox
            // 
            resources.ApplyResources(this.radioTwoPictureBox, "radioTwoPictureBox");
            this.radioTwoPictureBox.Name = "radioTwoPictureBox";
            // 
            // multipleRadiosLabel
            // 
            resources.ApplyResources(this.multipleRadiosLabel, "multipleRadiosLabel");
            this.multipleRadiosLabel.Name = "multipleRadiosLabel";
            // 
            // userInstructionsLabel
            // 
            resources.ApplyResources(this.userInstructionsLabel, "userInstructionsLabel");
            this.userInstructionsLabel.Name = "userInstructionsLabel";
            // 
            // radioOnePictureBox
            // 
            resources.ApplyResources(this.radioOnePictureBox, "radioOnePictureBox");
            this.radioOnePictureBox.Name = "radioOnePictureBox";
            // 
            // lowerPanel
            // 
            this.lowerPanel.Controls.Add(this.okButton);
            resources.ApplyResources(this.lowerPanel, "lowerPanel");
            this.lowerPanel.Name = "lowerPanel";
            this.lowerPanel.Resize += new System.EventHandler(this.LowerPanelResize);
            // 
            // upperPanel
            // 
            this.upperPanel.Controls.Add(this.userInstructionsLabel);
            this.upperPanel.Controls.Add(this.multipleRadiosLabel);
            resources.ApplyResources(this.upperPanel, "upperPanel");
            this.upperPanel.Name = "upperPanel";
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.radioTwoPictureBox);
            this.mainPanel.Controls.Add(this.radioOnePictureBox);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // MultipleRadioErrorScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.upperPanel);
            this.Controls.Add(this.lowerPanel);
            this.Name = "MultipleRadioErrorScreen";
            resources.ApplyResources(this, "$this");
            this.lowerPanel.ResumeLayout(false);
            this.upperPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
