/*
 * Modal dialog that wraps ColorPickControl with a preview box and OK and Cancel buttons. The
 * control's ColorSelected event copies the clicked colour into the preview. SelectedColor reads
 * from that preview, and setting it updates both the preview and the grid. The buttons set
 * DialogResult and close the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarleNex
{
	public class ColorPickDialog : System.Windows.Forms.Form
	{
		#region Construction
		public ColorPickDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Runs after InitializeComponent, so Red replaces the Black set there.
			m_ColorPickControl.CurrentColor = Color.Red;
			m_pbSelectedColor.BackColor = Color.Red;
			m_ColorPickControl.ColorSelected += new EventHandler(m_ColorPickControl_ColorSelected);
		}
		#endregion

		#region Events
		/// <summary>
		/// The sender is the clicked box, so its BackColor is the chosen colour. Any other sender
		/// is ignored.
		/// </summary>
		private void m_ColorPickControl_ColorSelected(object sender, EventArgs e)
		{
			PictureBox pb = sender as PictureBox;
			if(pb != null)
			{
				m_pbSelectedColor.BackColor = pb.BackColor;
			}
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorPickDialog));
			this.m_pbSelectedColor = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_bOK = new System.Windows.Forms.Button();
			this.m_bCancel = new System.Windows.Forms.Button();
			this.m_ColorPickControl = new GarleNex.ColorPickControl();
			this.SuspendLayout();
			//
			// m_pbSelectedColor
			//
			resources.ApplyResources(this.m_pbSelectedColor, "m_pbSelectedColor");
			this.m_pbSelectedColor.Name = "m_pbSelectedColor";
			//
			// label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			//
			// m_bOK
			//
			resources.ApplyResources(this.m_bOK, "m_bOK");
			this.m_bOK.Name = "m_bOK";
			this.m_bOK.Click += new System.EventHandler(this.m_bOK_Click);
			//
			// m_bCancel
			//
			resources.ApplyResources(this.m_bCancel, "m_bCancel");
			this.m_bCancel.Name = "m_bCancel";
			this.m_bCancel.Click += new System.EventHandler(this.m_bCancel_Click);
			//
			// m_ColorPickControl
			//
			resources.ApplyResources(this.m_ColorPickControl, "m_ColorPickControl");
			this.m_ColorPickControl.CurrentColor = System.Drawing.Color.Black;
			this.m_ColorPickControl.Name = "m_ColorPickControl";
			//
			// ColorPickDialog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_bCancel);
			this.Controls.Add(this.m_bOK);
			this.Controls.Add(this.m_pbSelectedColor);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_ColorPickControl);
			this.Name = "ColorPickDialog";
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The preview box holds the result, so after OK or Cancel this returns the last clicked
		/// colour, or the last value that was set.
		/// </summary>
		public Color SelectedColor
		{
			get { return m_pbSelectedColor.BackColor; }
			set
			{
				m_ColorPickControl.CurrentColor = value;
				m_pbSelectedColor.BackColor = value;
			}
		}
		#endregion

		#region Event Handlers
		private void m_bOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void m_bCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private GarleNex.ColorPickControl m_ColorPickControl;
		private System.Windows.Forms.PictureBox m_pbSelectedColor;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button m_bOK;
		private System.Windows.Forms.Button m_bCancel;

		#endregion
	}
}
