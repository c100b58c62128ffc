using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Interfaces;

namespace TorteMex.SUS.Display
{
	/// <summary>
	/// BitResultsScreen displays the test results (BIT).
	/// </summary>
	public class BitResultsScreen : ContentWindowItem, IDisposable
	{
		private const string TestResultsSeparator=": ";

		private Label titleLabel;
		private BitPanel bitPanel;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private RadioManager radioManager;
		private string savedTitleText;
		private EventHandler<RadioListUpdateEventArgs> radioListHandler;

		/// <summary>
		/// Default constructor for this class.
		/// </summary>
		public BitResultsScreen()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			savedTitleText=titleLabel.Text;
			radioManager=RadioManager.GetInstance();
			radioListHandler=new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate);
			radioManager.ListUpdate+=radioListHandler;

			this.RefreshTestResultsDisplay();
		}
		/// <summary>
		/// Event handler for radio update event.
		/// </summary>
		/// <param name="sender">object generating event</param>
		/// <param name="e">event arguments</param>
		private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
		{
			// List updates can arrive on a radio thread; BeginInvoke moves the refresh to the UI
			// thread without blocking the sender.
			if(this.InvokeRequired)
			{
				//RefreshTestResults method will be invoked in the right
				// thread to update the controls.
				BeginInvoke(new EventHandler<RadioListUpdateEventArgs>(RadioManagerListUpdate),
					new object[] {sender, e});
			}
			else
			{
				RefreshTestResultsDisplay();
			}
		}

		/// <summary>
		/// Refreshes the test results display.
		/// </summary>
		private void RefreshTestResultsDisplay()
		{
			//if radio list is valid, retrieve the test results and display them.
			if(radioManager.RadiosValid)
			{				
				RetrieveAndDisplayResults();
			}
			else
			{	//clear results.
				ClearResults();
			}
		}

		private void RetrieveAndDisplayResults()
		{
			SPRRadio radio =radioManager.CurrentRadio;

			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Reading TestResults talks to the radio and may throw RadioException, which
				// clears the display.
				BitResponse testResults=new BitResponse(radio.TestResults);
                titleLabel.Text = savedTitleText + TestResultsSeparator + testResults.Result;

				ReplaceResultPanel(new BitPanel(testResults));
			}
			catch(RadioException re)
			{
				ClearResults();
				ErrorHandler.HandleRadioException(re,radio);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void ClearResults()
		{
			ReplaceResultPanel(new BitPanel());
			this.titleLabel.Text =savedTitleText;
		}
		/// <summary>
		/// Replaces the bit panel with the new panel.
		/// </summary>
		/// <param name="newPanel">the new bit panel.</param>
		private void ReplaceResultPanel(BitPanel newPanel)
		{			
			// The old panel is removed and disposed before replacing it, so each refresh does not
			// leave controls behind.
			if (bitPanel!=null)
			{
				this.Controls.Remove(bitPanel);	
				bitPanel.Dispose();
			}

			bitPanel=newPanel;
			bitPanel.Dock=DockStyle.Fill;
			this.Controls.Add(bitPanel);
			// Keeps the fill-docked panel in front so docking lays it out below the title label.
			bitPanel.BringToFront();
		}

        /// <summary>
        /// Gets the help page to be displayed for the test results view.
        /// </summary>
        public override TorteMex.SUS.UserHelp.HelpManager.HelpPages HelpPage {
            get { return TorteMex.SUS.UserHelp.HelpManager.HelpPages.RECEIVER_TESTS; }
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			
			//stop listening for radio list updates.
			this.radioManager.ListUpdate-=radioListHandler;

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BitResultsScreen));
			this.titleLabel = new System.Windows.Forms.Label();
			this.bitPanel = new TorteMex.SUS.Display.BitPanel();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			resources.ApplyResources(this.titleLabel, "titleLabel");
			this.titleLabel.BackColor = System.Drawing.SystemColors.Control;
			this.titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.titleLabel.Location = new System.Drawing.Point(0, 0);
			this.titleLabel.Name = "titleLabel";
			// 
			// bitPanel
			// 
			this.bitPanel.BackColor = System.Drawing.Color.White;
			this.bitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bitPanel.Location = new System.Drawing.Point(0, 17);
			this.bitPanel.Name = "bitPanel";
			this.bitPanel.Size = new System.Drawing.Size(266, 243);
			this.bitPanel.TabIndex = 1;
			// 
			// BitResultsScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.bitPanel);
			this.Controls.Add(this.titleLabel);
			this.Name = "BitResultsScreen";
			resources.ApplyResources(this, "$this");
			this.Name="BitResultsScreen";
			this.Size = new System.Drawing.Size(266, 260);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
