namespace TorteMex.SUS.Display
{
	partial class SlotMappingScreen
	{
		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.TrackBar groupOneSlider;
		private System.Windows.Forms.Label groupOneLabel;
		private System.Windows.Forms.Label groupTwoLabel;
		private System.Windows.Forms.TrackBar groupTwoSlider;
		private System.Windows.Forms.Label dataLabel;
		private System.Windows.Forms.TrackBar dataSlider;
		private System.Windows.Forms.Panel slotMapPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel scrollablePanel1;
		private System.Windows.Forms.Panel slotOnePanel;
		private System.Windows.Forms.Panel slotSixPanel;
		private System.Windows.Forms.Panel slotFivePanel;
		private System.Windows.Forms.Panel slotFourPanel;
		private System.Windows.Forms.Panel slotTwoPanel;
		private System.Windows.Forms.Panel slotThreePanel;
		private System.Windows.Forms.Panel navigationPanel;
		private System.Windows.Forms.Button finishButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button previousButton;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlotMappingScreen));
			this.slotMapPanel = new System.Windows.Forms.Panel();
			this.slotSixPanel = new System.Windows.Forms.Panel();
			this.slotFivePanel = new System.Windows.Forms.Panel();
			this.slotFourPanel = new System.Windows.Forms.Panel();
			this.slotTwoPanel = new System.Windows.Forms.Panel();
			this.slotThreePanel = new System.Windows.Forms.Panel();
			this.slotOnePanel = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.scrollablePanel1 = new System.Windows.Forms.Panel();
			this.groupTwoSlider = new System.Windows.Forms.TrackBar();
			this.groupOneLabel = new System.Windows.Forms.Label();
			this.groupTwoLabel = new System.Windows.Forms.Label();
			this.dataSlider = new System.Windows.Forms.TrackBar();
			this.dataLabel = new System.Windows.Forms.Label();
			this.groupOneSlider = new System.Windows.Forms.TrackBar();
			this.navigationPanel = new System.Windows.Forms.Panel();
			this.finishButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.previousButton = new System.Windows.Forms.Button();
			this.slotMapPanel.SuspendLayout();
			this.scrollablePanel1.SuspendLayout();
			this.navigationPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// slotMapPanel
			// 
			this.slotMapPanel.Controls.Add(this.slotSixPanel);
			this.slotMapPanel.Controls.Add(this.slotFivePanel);
			this.slotMapPanel.Controls.Add(this.slotFourPanel);
			this.slotMapPanel.Controls.Add(this.slotTwoPanel);
			this.slotMapPanel.Controls.Add(this.slotThreePanel);
			this.slotMapPanel.Controls.Add(this.slotOnePanel);
			resources.ApplyResources(this.slotMapPanel, "slotMapPanel");
			this.slotMapPanel.Name = "slotMapPanel";
			this.slotMapPanel.Resize += new System.EventHandler(this.SlotMapPanelResize);
			// 
			// slotSixPanel
			// 
			resources.ApplyResources(this.slotSixPanel, "slotSixPanel");
			this.slotSixPanel.Name = "slotSixPanel";
			this.slotSixPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SlotSixPanelPaint);
			// 
			// slotFivePanel
			// 
			resources.ApplyResources(this.slotFivePanel, "slotFivePanel");
			this.slotFivePanel.Name = "slotFivePanel";
			this.slotFivePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SlotFivePanelPaint);
			// 
			// slotFourPanel
			// 
			resources.ApplyResources(this.slotFourPanel, "slotFourPanel");
			this.slotFourPanel.Name = "slotFourPanel";
			this.slotFourPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SlotFourPanelPaint);
			// 
			// slotTwoPanel
			// 
			resources.ApplyResources(this.slotTwoPanel, "slotTwoPanel");
			this.slotTwoPanel.Name = "slotTwoPanel";
			this.slotTwoPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SlotTwoPanelPaint);
			// 
			// slotThreePanel
			// 
			resources.ApplyResources(this.slotThreePanel, "slotThreePanel");
			this.slotThreePanel.Name = "slotThreePanel";
			this.slotThreePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SlotThreePanelPaint);
			// 
			// slotOnePanel
			// 
			resources.ApplyResources(this.slotOnePanel, "slotOnePanel");
			this.slotOnePanel.Name = "slotOnePanel";
			this.slotOnePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SlotOnePanelPaint);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// scrollablePanel1
			// 
			this.scrollablePanel1.Controls.Add(this.groupTwoSlider);
			this.scrollablePanel1.Controls.Add(this.slotMapPanel);
			this.scrollablePanel1.Controls.Add(this.groupOneLabel);
			this.scrollablePanel1.Controls.Add(this.groupTwoLabel);
			this.scrollablePanel1.Controls.Add(this.dataSlider);
			this.scrollablePanel1.Controls.Add(this.dataLabel);
			this.scrollablePanel1.Controls.Add(this.groupOneSlider);
			resources.ApplyResources(this.scrollablePanel1, "scrollablePanel1");
			this.scrollablePanel1.Name = "scrollablePanel1";
			// 
			// groupTwoSlider
			// 
			this.groupTwoSlider.LargeChange = 1;
			resources.ApplyResources(this.groupTwoSlider, "groupTwoSlider");
			this.groupTwoSlider.Maximum = 6;
			this.groupTwoSlider.Name = "groupTwoSlider";
			this.groupTwoSlider.ValueChanged += new System.EventHandler(this.GroupTwoSliderValueChanged);
			// 
			// groupOneLabel
			// 
			resources.ApplyResources(this.groupOneLabel, "groupOneLabel");
			this.groupOneLabel.Name = "groupOneLabel";
			// 
			// groupTwoLabel
			// 
			resources.ApplyResources(this.groupTwoLabel, "groupTwoLabel");
			this.groupTwoLabel.Name = "groupTwoLabel";
			// 
			// dataSlider
			// 
			this.dataSlider.LargeChange = 1;
			resources.ApplyResources(this.dataSlider, "dataSlider");
			this.dataSlider.Maximum = 6;
			this.dataSlider.Name = "dataSlider";
			this.dataSlider.ValueChanged += new System.EventHandler(this.DataSliderValueChanged);
			// 
			// dataLabel
			// 
			resources.ApplyResources(this.dataLabel, "dataLabel");
			this.dataLabel.Name = "dataLabel";
			// 
			// groupOneSlider
			// 
			this.groupOneSlider.LargeChange = 1;
			resources.ApplyResources(this.groupOneSlider, "groupOneSlider");
			this.groupOneSlider.Maximum = 6;
			this.groupOneSlider.Name = "groupOneSlider";
			this.groupOneSlider.ValueChanged += new System.EventHandler(this.GroupOneSliderValueChanged);
			// 
			// navigationPanel
			// 
			this.navigationPanel.Controls.Add(this.finishButton);
			this.navigationPanel.Controls.Add(this.nextButton);
			this.navigationPanel.Controls.Add(this.previousButton);
			resources.ApplyResources(this.navigationPanel, "navigationPanel");
			this.navigationPanel.Name = "navigationPanel";
			this.navigationPanel.Resize += new System.EventHandler(this.NavigationPanelResize);
			// 
			// finishButton
			// 
			resources.ApplyResources(this.finishButton, "finishButton");
			this.finishButton.Name = "finishButton";
			this.finishButton.Click += new System.EventHandler(this.FinishButtonClick);
			// 
			// nextButton
			// 
			resources.ApplyResources(this.nextButton, "nextButton");
			this.nextButton.Name = "nextButton";
			// 
			// previousButton
			// 
			resources.ApplyResources(this.previousButton, "previousButton");
			this.previousButton.Name = "previousButton";
			this.previousButton.Click += new System.EventHandler(this.PreviousButtonClick);
			// 
			// SlotMappingScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.scrollablePanel1);
			this.Controls.Add(this.navigationPanel);
			this.Controls.Add(this.label1);
			this.Name = "SlotMappingScreen";
			resources.ApplyResources(this, "$this");
			this.slotMapPanel.ResumeLayout(false);
			this.scrollablePanel1.ResumeLayout(false);
			this.navigationPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
