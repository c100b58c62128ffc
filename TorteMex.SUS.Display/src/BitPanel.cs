using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using TorteMex.SUS.Utility;
using TorteMex.SUS.Display.Properties;

namespace TorteMex.SUS.Display
{
	/// <summary>
	/// Summary description for BitPanel.
	/// </summary>
	public class BitPanel : UserControl
	{
		private const int SuccessfulTestImageIndex = 0;
		private const int FailedTestImageIndex = 1;

		private TreeView testResultsTree;
		private Panel failureDetailsPanel;

		private Label failureDescStaticLabel;
		private TextBox failureDetailTextBox;
		private ComboBox failureDetailComboBox;
		private Label failureDetailsLabel;
		private TextBox failureDescriptionTextBox;
		private Label testVersionStaticLabel;
		private Label testSUSVersionStaticLabel;
		private Label testVersionLabel;
		private Label testSUSVersionLabel;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public BitPanel()
		{
			InitializeComponent();
			// The order of these images must match SuccessfulTestImageIndex (0) and
			// FailedTestImageIndex (1).
			testResultsTree.ImageList = new ImageList();
			testResultsTree.ImageList.Images.Add(Resources.Success);
			testResultsTree.ImageList.Images.Add(Resources.Failure);
		}

		/// <summary>
		/// Overloaded constructor, displays the tests from the passed in BITResponse class.
		/// </summary>
		/// <param name="bitResponse">The BitResponse object containing the results from a radio test.</param>
		public BitPanel(BitResponse bitResponse) : this()
		{
			string susVersionText = Resources.StatusScreenSUSVersionText + ApplicationHelper.SoftwareVersion +", " + Resources.StatusScreenSchemaVersionText + ApplicationHelper.SchemaVersion;
			this.testSUSVersionLabel.Text = susVersionText;
			this.testVersionLabel.Text = bitResponse.Version;

			// An invalid response leaves the tree empty while the version labels are still filled
			// in.
			if (bitResponse.IsValid())
			{
				foreach (BitResult result in bitResponse.BitResults)
				{                    
					AddResult(testResultsTree.Nodes, result);
				}
			}
		}

		/// <summary>
		/// Handler for the tree view's after select event. Attempts to load the Failure Details panel if the
		/// test failed otherwise it clears any existing details panel and clears it from view.
		/// BitResult object is found in the tag of the selected tree node.
		/// </summary>
		/// <param name="sender">object generating the event</param>
		/// <param name="e">the event arguments</param>
		private void TestResultsTreeAfterSelect(object sender, TreeViewEventArgs e)
		{
			BitResult result = GetCurrentBitResult();

			// Assumes every node's Tag holds a BitResult; AddResult sets it for each node it
			// creates.
			if (result.IsSuccessful())
			{
				ClearFailureDetailsPanel();
				RemoveFailureDetailsPanel();
			}
			else
			{                
				LoadFailureDetailsPanel(result);
				RestoreFailureDetailsPanel();
			}  
			testResultsTree.SelectedNode.EnsureVisible();
		}

		/// <summary>
		/// Event handler for the failure detail combo box's selectedindexchanged event.
		/// Retrieves the selected item from the current bit results failure details and
		/// sets the text of it in the detail text box.
		/// </summary>
		/// <param name="sender">object generating the event</param>
		/// <param name="e">event arguments</param>
		private void FailureDetailComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{    
			BitResult result = GetCurrentBitResult();
			// The combo box lists the keys of FailureDetails, so its text looks up the matching
			// detail.
			failureDetailTextBox.Text = result.FailureDetails[failureDetailComboBox.Text];
		}

		/// <summary>
		/// Recursively add results to the bit panel.
		/// </summary>
		/// <param name="nodeCollection">the node collection that will holds tree nodes.</param>
		/// <param name="result">the result object.</param>
		private void AddResult(TreeNodeCollection nodeCollection, BitResult result)
		{                   
			StringBuilder resultDescBuilder=new StringBuilder(result.Type);
			
            // An empty version adds nothing, so the node shows only the type, e.g. "Receiver"
            // instead of "Receiver 2.1".
            if(!result.Version.Equals(String.Empty)){
                resultDescBuilder.Append(" ");
                resultDescBuilder.Append(result.Version);
            }
            
            TreeNode resultNode=new TreeNode(resultDescBuilder.ToString());

			resultNode.Tag=result;

			if (result.IsSuccessful())
			{
				resultNode.ImageIndex=SuccessfulTestImageIndex;
				resultNode.SelectedImageIndex=SuccessfulTestImageIndex;
			}
			else
			{
				resultNode.ImageIndex=FailedTestImageIndex;
				resultNode.SelectedImageIndex=FailedTestImageIndex;

				//expand the node to see the details.
				resultNode.Expand();
			}

			//insert at the top.
			nodeCollection.Insert(0,resultNode);

			//loop through inner results.
			foreach(BitResult innerResult in result.InnerTestResults)
			{
				// Index 0 is the node just inserted, so the inner results become its children.
				this.AddResult(nodeCollection[0].Nodes,innerResult);
			}
		}

		/// <summary>
		/// Removes the failure details panel from and view.
		/// </summary>
		private void RemoveFailureDetailsPanel()
		{
			if (failureDetailsPanel.Visible)
			{                
				failureDetailsPanel.Visible=false;
				// The tree grows by the panel's height when the panel hides, and shrinks by the
				// same amount when it shows; the Visible checks keep the two balanced.
				testResultsTree.Height+=failureDetailsPanel.Height;
			}
		}

		/// <summary>
		/// Restores the failure details panel to view.
		/// </summary>
		private void RestoreFailureDetailsPanel()
		{
			if (!failureDetailsPanel.Visible)
			{
				failureDetailsPanel.Visible=true;  //Note: Visibility is overridden by the setting specified in the specific control's Visible property section.
				testResultsTree.Height-=failureDetailsPanel.Height;
			}
		}

		/// <summary>
		/// Clears all controls the failure details panel and makes them invisible.
		/// </summary>
		private void ClearFailureDetailsPanel()
		{
			this.failureDescriptionTextBox.Text=string.Empty;
			this.failureDetailComboBox.Items.Clear();
			this.failureDetailTextBox.Text=string.Empty;

			foreach (Control ctrl in failureDetailsPanel.Controls)
			{
				ctrl.Visible=false;
			}
		}

		/// <summary>
		/// Loads the failure details panel with the passed bit result information.
		/// </summary>
		/// <param name="result">the BitResult object containing the details to load.</param>
		private void LoadFailureDetailsPanel(BitResult result)
		{
			ClearFailureDetailsPanel();

			failureDescriptionTextBox.Text=result.FailureDescription;

			foreach(string detailKey in result.FailureDetails.Keys)
			{
				failureDetailComboBox.Items.Add(detailKey);
			}

			//make sure we have some items
			if(failureDetailComboBox.Items.Count>0){
				// Selecting the first key fires the selection handler, which fills the detail text
				// box.
				failureDetailComboBox.SelectedIndex=0;
			}

			foreach (Control ctrl in failureDetailsPanel.Controls)
			{
				ctrl.Visible=true;
			}			
		}

		/// <summary>
		/// Gets the BitResult object stored in the currently selected node's tag.
		/// </summary>
		/// <returns>the BitResult object</returns>
		private BitResult GetCurrentBitResult()
		{
			return testResultsTree.SelectedNode.Tag as BitResult;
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

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BitPanel));
			this.testResultsTree = new System.Windows.Forms.TreeView();
			this.failureDetailsPanel = new System.Windows.Forms.Panel();
			this.failureDescriptionTextBox = new System.Windows.Forms.TextBox();
			this.failureDetailTextBox = new System.Windows.Forms.TextBox();
			this.failureDetailComboBox = new System.Windows.Forms.ComboBox();
			this.failureDetailsLabel = new System.Windows.Forms.Label();
			this.failureDescStaticLabel = new System.Windows.Forms.Label();
			this.testVersionStaticLabel = new System.Windows.Forms.Label();
			this.testSUSVersionStaticLabel = new System.Windows.Forms.Label();
			this.testVersionLabel = new System.Windows.Forms.Label();
			this.testSUSVersionLabel = new System.Windows.Forms.Label();
			this.failureDetailsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// testResultsTree
			// 
			resources.ApplyResources(this.testResultsTree, "testResultsTree");
			this.testResultsTree.Name = "testResultsTree";
			this.testResultsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TestResultsTreeAfterSelect);
			// 
			// failureDetailsPanel
			// 
			resources.ApplyResources(this.failureDetailsPanel, "failureDetailsPanel");
			this.failureDetailsPanel.Controls.Add(this.failureDescriptionTextBox);
			this.failureDetailsPanel.Controls.Add(this.failureDetailTextBox);
			this.failureDetailsPanel.Controls.Add(this.failureDetailComboBox);
			this.failureDetailsPanel.Controls.Add(this.failureDetailsLabel);
			this.failureDetailsPanel.Controls.Add(this.failureDescStaticLabel);
			this.failureDetailsPanel.Name = "failureDetailsPanel";
			// 
			// failureDescriptionTextBox
			// 
			resources.ApplyResources(this.failureDescriptionTextBox, "failureDescriptionTextBox");
			this.failureDescriptionTextBox.Name = "failureDescriptionTextBox";
			// 
			// failureDetailTextBox
			// 
			resources.ApplyResources(this.failureDetailTextBox, "failureDetailTextBox");
			this.failureDetailTextBox.Name = "failureDetailTextBox";
			// 
			// failureDetailComboBox
			// 
			resources.ApplyResources(this.failureDetailComboBox, "failureDetailComboBox");
			this.failureDetailComboBox.Name = "failureDetailComboBox";
			this.failureDetailComboBox.SelectedIndexChanged += new System.EventHandler(this.FailureDetailComboBoxSelectedIndexChanged);
			// 
			// failureDetailsLabel
			// 
			resources.ApplyResources(this.failureDetailsLabel, "failureDetailsLabel");
			this.failureDetailsLabel.Name = "failureDetailsLabel";
			// 
			// failureDescStaticLabel
			// 
			resources.ApplyResources(this.failureDescStaticLabel, "failureDescStaticLabel");
			this.failureDescStaticLabel.Name = "failureDescStaticLabel";
			// 
			// testVersionStaticLabel
			// 
			resources.ApplyResources(this.testVersionStaticLabel, "testVersionStaticLabel");
			this.testVersionStaticLabel.Name = "testVersionStaticLabel";
			// 
			// testSUSVersionStaticLabel
			// 
			resources.ApplyResources(this.testSUSVersionStaticLabel, "testSUSVersionStaticLabel");
			this.testSUSVersionStaticLabel.Name = "testSUSVersionStaticLabel";
			// 
			// testVersionLabel
			// 
			resources.ApplyResources(this.testVersionLabel, "testVersionLabel");
			this.testVersionLabel.Name = "testVersionLabel";
			// 
			// testSUSVersionLabel
			// 
			resources.ApplyResources(this.testSUSVersionLabel, "testSUSVersionLabel");
			this.testSUSVersionLabel.Name = "testSUSVersionLabel";
			// 
			// BitPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.testSUSVersionLabel);
			this.Controls.Add(this.testVersionLabel);
			this.Controls.Add(this.testSUSVersionStaticLabel);
			this.Controls.Add(this.testVersionStaticLabel);
			this.Controls.Add(this.failureDetailsPanel);
			this.Controls.Add(this.testResultsTree);
			this.Name = "BitPanel";
			this.failureDetailsPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
