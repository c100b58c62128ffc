/*
 * Shows the named colours of Color as a grid of framed boxes and lets the user pick one by
 * clicking. The first constructor builds a sorted colour list shared by every instance, and each
 * constructor then lays that list out as boxes. A click raises ColorSelected with the clicked box
 * as sender and then moves the red frame to that box. Setting CurrentColor moves the red frame
 * without raising the event.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace GarleNex
{
	public class ColorPickControl : System.Windows.Forms.UserControl
	{
		
		#region User and System Colors
		/// <summary>
		/// Static, so it is filled once by the first instance and then reused by every later one.
		/// </summary>
		static ArrayList m_SystemColorList = null;

		Color m_CurrentColor = Color.Black;
		/// <summary>
		/// Starts as a box that is never added to Controls, so the first deselect has a target and
		/// needs no null check.
		/// </summary>
		FramedPictureBox m_SelectedPB = new FramedPictureBox();

		public Color CurrentColor 
		{
			get { return m_CurrentColor; }
			set 
			{
				m_CurrentColor = value;
				SelectColor(value);
			}
		}

		#endregion

		#region Event
		private System.EventHandler	m_ColorSelected;

		/// <summary>
		/// Both accessors are marked Synchronized, so adding and removing handlers lock on the
		/// control instance.
		/// </summary>
		public event System.EventHandler ColorSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add		
			{
				m_ColorSelected	+= value; 
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove	
			{
				m_ColorSelected	-= value; 
			}
		}
		#endregion

		public ColorPickControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Create the database of System Colors if it doesn't already exist ...
			if (m_SystemColorList == null)
			{
				// Public static properties of Color, which are the named colours.
				PropertyInfo[] props =  typeof(Color).GetProperties(BindingFlags.Static | BindingFlags.Public);
				m_SystemColorList = new ArrayList();
				foreach (PropertyInfo pi in props) 
				{
					Color c = (Color) pi.GetValue(null, null);
					// Transparent and Empty are left out of the grid.
					if(c != Color.Transparent &&  c != Color.Empty)
					{					
						m_SystemColorList.Add(c);
					}
				}
				// Sort it ...
				m_SystemColorList.Sort(new ColorSorter());
			}

			// Now create all the PBs ...
			{
				const int nPerLine = 11;
				// Integer division, so only whole groups of 11 are drawn. For example, 23 colours
				// give 2 columns and the last colour is not drawn.
				int nLineCount = m_SystemColorList.Count / nPerLine;
				const int deltaXY = 20;
				
				// Each group of 11 fills one vertical column. For example, iColumn 2 and iRow 3
				// use index 25 and sit at (40,60).
				for(int iColumn = 0 ; iColumn < nLineCount; ++iColumn)
				{
					for(int iRow = 0 ; iRow < nPerLine; ++iRow)
					{
						FramedPictureBox fpb = new FramedPictureBox();
						fpb.BackColor = (Color) m_SystemColorList[iRow + iColumn*nPerLine];
						// During construction m_CurrentColor is still Black, so only the Black box
						// starts with the red frame.
						if(fpb.BackColor == m_CurrentColor)
						{
							m_SelectedPB.FrameColor = Color.Black;
							fpb.FrameColor = Color.Red;
							fpb.Invalidate();
							m_SelectedPB = fpb;
						}
						fpb.Tag = fpb.BackColor;
						fpb.Width = deltaXY;
						fpb.Height = deltaXY;
						fpb.Location = new Point(iColumn*deltaXY,iRow*deltaXY);
						fpb.Click += new EventHandler(pb_Click);
						this.Controls.Add(fpb);
					}
				}
			}
		}

		#region Helper Methods
		/// <summary>
		/// Every box whose BackColor equals c gets the red frame in turn, and the previous one goes
		/// back to black. If several match, the last one stays selected.
		/// </summary>
		private void SelectColor(Color c)
		{
			foreach(Control ctrl in this.Controls)
			{
				if(ctrl is FramedPictureBox && ctrl.BackColor == c)
				{
					m_SelectedPB.FrameColor = Color.Black;
					((FramedPictureBox)ctrl).FrameColor = Color.Red;
					m_SelectedPB = (FramedPictureBox) ctrl;
				}
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Handlers run before the frames change and read the colour from sender's BackColor.
		/// m_CurrentColor is left unchanged.
		/// </summary>
		private void pb_Click(object sender, EventArgs e)
		{
			FramedPictureBox pb = sender as FramedPictureBox;
			if(pb != null)
			{
				if(m_ColorSelected != null)
				{
					m_ColorSelected(sender,e);
				}
				m_SelectedPB.FrameColor = Color.Black;
				pb.FrameColor = Color.Red;
				m_SelectedPB = pb;
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
			this.SuspendLayout();
			// 
			// ColorPickControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

			this.Name = "ColorPickControl";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
