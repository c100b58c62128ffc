using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
	/// <summary>
	/// Provides a panel control with a very simple black border.
	/// </summary>
	public class CompactGroupBox : System.Windows.Forms.Panel
	{
		private System.ComponentModel.IContainer components = null;

		private Pen borderPen;
		private Rectangle borderRectangle;

		/// <summary>
		/// Default constructor for this class.
		/// </summary>
		public CompactGroupBox ()
		{
			InitializeComponent();

			borderPen=new Pen(Color.Black);
			// Width and height minus one keep the right and bottom edges inside the client area.
			borderRectangle=new Rectangle(0,0,this.Width-1,this.Height-1);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			DrawBorder(e.Graphics);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			//adjust the rectangle to the new size
			borderRectangle=new Rectangle(0,0,this.Width-1,this.Height-1);
			// Repaints at once so the border follows the new size rather than leaving the old
			// outline.
			this.Refresh();
		}

		protected void DrawBorder(Graphics graphics)
		{
			borderRectangle=new Rectangle(0,0,this.Width-1,this.Height-1);

			//clear graphics to the background color.
			graphics.Clear(this.BackColor);

			//draw the new rectangle to fill control.
			graphics.DrawRectangle(borderPen,borderRectangle);
		}
		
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompactGroupBox));
			this.SuspendLayout();
			// 
			// CompactGroupBox
			// 
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		#endregion

	}
}
