/*
 * Lets the user split six slots between group one, group two and data with three sliders, shows
 * the split as six painted panels, and writes it back to the WideNet object. The constructor turns
 * WideNet's slot string and share settings into slot assignments and slider counts. Each slider
 * change clamps the other sliders and calls UpdateSlotMapping, which rebuilds the assignment for
 * every slot, repaints the panels and rewrites WideNet. Paint handlers route each panel to
 * DrawMapping, which draws it by its assignment, and resize handlers lay out the slot panels and
 * the navigation buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
	public partial class SlotMappingScreen : ContentWindowItem
	{
		/// <summary>
		/// Number of slot panels and length of the slots array; slider counts and the layout width
		/// are measured against it.
		/// </summary>
		private const int MaximumSlots = 6;
		
		/// <summary>
		/// Role of one slot; the two AndData values mark a group slot that also carries data, drawn
		/// split along a diagonal.
		/// </summary>
		private enum SlotAssignment
		{
			None,
			GroupOne,
			GroupTwo,
			Data,
			GroupOneAndData,
			GroupTwoAndData
		}
		
		/// <summary>
		/// Current assignment per slot panel; the paint handlers look it up, so each panel needs an
		/// entry before it is painted.
		/// </summary>
		private Dictionary<Panel, SlotAssignment> slotMap;
		/// <summary>
		/// Slot panels in left-to-right order, so index i matches character i of WideNet.SlotMap.
		/// </summary>
		private Panel[] slots;
		
		/// <summary>
		/// Read by the constructor and written back by UpdateSlotMapping: the slot string, the data
		/// share group and the data slot count.
		/// </summary>
		private WideNet wideNet;

		public SlotMappingScreen(WideNet wideNet) : base()
		{
			InitializeComponent();
			
			this.wideNet = wideNet;
			
			slots = new Panel[MaximumSlots];
			slots[0] = slotOnePanel;
			slots[1] = slotTwoPanel;
			slots[2] = slotThreePanel;
			slots[3] = slotFourPanel;
			slots[4] = slotFivePanel;
			slots[5] = slotSixPanel;
			
			slotMap = new Dictionary<Panel, SlotAssignment>(MaximumSlots);
			
			int dataSlotCount = 0;
			int groupOneCount = 0;
			int groupTwoCount = 0;
			
			// Each character of the slot string decides one slot: '1' and '2' are groups, 'd' is
			// data and 'x' is empty; any other character adds no entry.
			for (int i = 0; i < wideNet.SlotMap.Length; ++i)
			{
				switch (wideNet.SlotMap[i])
				{
					// Group One
					case '1':
						// A group slot counts as shared with data only when DataShareGroup names
						// that group and the stored data slot count is not yet reached. It then
						// adds to both the group count and the data count.
						if (wideNet.DataShareGroup == 1 && dataSlotCount < wideNet.DataLimitSlots)
						{
							slotMap.Add(slots[i], SlotAssignment.GroupOneAndData);
							
							++groupOneCount;
							++dataSlotCount;
						}
						else
						{
							slotMap.Add(slots[i], SlotAssignment.GroupOne);
							
							++groupOneCount;
						}
						break;
						
					// Group Two
					case '2':
						if (wideNet.DataShareGroup == 2 && dataSlotCount < wideNet.DataLimitSlots)
						{
							slotMap.Add(slots[i], SlotAssignment.GroupTwoAndData);
							
							++groupTwoCount;
							++dataSlotCount;
						}
						else
						{
							slotMap.Add(slots[i], SlotAssignment.GroupTwo);
							
							++groupTwoCount;
						}
						break;
						
					// Data
					case 'd':
						slotMap.Add(slots[i], SlotAssignment.Data);
						
						++dataSlotCount;
						break;
						
					// None
					case 'x':
						slotMap.Add(slots[i], SlotAssignment.None);
						break;
				}
			}
			
			// Only counts go to the sliders, not positions; assigning a Value that differs from
			// the current one raises that slider's ValueChanged handler, which runs
			// UpdateSlotMapping and rewrites wideNet from the slider positions.
			groupOneSlider.Value = groupOneCount;
			groupTwoSlider.Value = groupTwoCount;
			dataSlider.Value = dataSlotCount;
		}

		private void UpdateSlotMapping()
		{
			// Reset slot mapping
			for (int i = 0; i < MaximumSlots; ++i)
			{
				slotMap[slots[i]] = SlotAssignment.None;
			}
			
			SlotAssignment firstAssignment;
			
			// Slots left over after both groups, e.g. 6 - 2 - 1 = 3.
			int openSlotCount = MaximumSlots - groupOneSlider.Value - groupTwoSlider.Value;
			
			// Because && binds before ||, data gets its own slots when the open slots cover both
			// groups or cover the data count; otherwise data shares the larger group, group one on
			// a tie. Example: group one 4, group two 1 and data 3 leave 1 open slot, fail both
			// tests, and group one shares.
			if (openSlotCount >= groupOneSlider.Value &&
			    openSlotCount >= groupTwoSlider.Value ||
				openSlotCount >= dataSlider.Value)
			{
				firstAssignment = SlotAssignment.None;
			}
			else if (groupOneSlider.Value > openSlotCount &&
			         groupOneSlider.Value >= groupTwoSlider.Value)
			{
				firstAssignment = SlotAssignment.GroupOne;
			}
			else
			{
				firstAssignment = SlotAssignment.GroupTwo;
			}
			
			// Slots fill left to right: group one, then group two, then data when it has slots of
			// its own; any slot past these stays None.
			switch (firstAssignment)
			{
		 		// Example: group one 2, group two 1 and data 2 give slots 0-1 group one, slot 2
		 		// group two, slots 3-4 data and slot 5 none.
		 		case SlotAssignment.None:
			   		for (int i = 0; i < groupOneSlider.Value; ++i)
					{
						slotMap[slots[i]] = SlotAssignment.GroupOne;
					}
					for (int i = groupOneSlider.Value; i < groupOneSlider.Value + groupTwoSlider.Value ; ++i)
					{
						slotMap[slots[i]] = SlotAssignment.GroupTwo;
					}
			   		for (int i = groupOneSlider.Value + groupTwoSlider.Value; i < groupOneSlider.Value + groupTwoSlider.Value + dataSlider.Value; ++i)
					{
						slotMap[slots[i]] = SlotAssignment.Data;
					}
			   		break;
			   		
		 		case SlotAssignment.GroupOne:
			   		for (int i = 0; i < groupOneSlider.Value; ++i)
					{
						slotMap[slots[i]] = SlotAssignment.GroupOne;
					}
					// Counts back from the last group-one slot over dataSlider.Value slots; with
					// group one 4 and data 3 this marks slots 3, 2 and 1 as shared.
					for (int i = groupOneSlider.Value - 1; i > groupOneSlider.Value - dataSlider.Value - 1; --i)
					{
						slotMap[slots[i]] = SlotAssignment.GroupOneAndData;
					}
					for (int i = groupOneSlider.Value; i < groupOneSlider.Value + groupTwoSlider.Value ; ++i)
					{
						slotMap[slots[i]] = SlotAssignment.GroupTwo;
					}
			   		break;
			   		
		 		case SlotAssignment.GroupTwo:
			   		for (int i = 0; i < groupOneSlider.Value; ++i)
					{
						slotMap[slots[i]] = SlotAssignment.GroupOne;
					}
					for (int i = groupOneSlider.Value; i < groupOneSlider.Value + groupTwoSlider.Value ; ++i)
					{
						slotMap[slots[i]] = SlotAssignment.GroupTwo;
					}
					// Same backward marking from the last group-two slot; with group one 1, group
					// two 4 and data 3 it marks slots 4, 3 and 2.
					for (int i = groupOneSlider.Value + groupTwoSlider.Value - 1; i > groupOneSlider.Value + groupTwoSlider.Value - dataSlider.Value - 1; --i)
					{
						slotMap[slots[i]] = SlotAssignment.GroupTwoAndData;
					}
			   		break;
			}
			
			// Refresh redraws each slot panel at once, so its Paint handler shows the new
			// assignment.
			foreach (Control c in slotMapPanel.Controls)
			{
				c.Refresh();
			}
			
			// Update radio fill
			wideNet.DataShareGroup = 0;
			// Replaces the slot string one character at a time, so it needs at least six
			// characters for Remove(i, 1). A shared slot sets DataShareGroup to its group number
			// and a data slot sets it back to 0, so the last such slot decides the value.
			for (int i = 0; i < MaximumSlots; ++i)
			{
				switch (slotMap[slots[i]])
				{
					case SlotAssignment.None:
						wideNet.SlotMap = wideNet.SlotMap.Remove(i, 1).Insert(i, "x");
						break;
					
					case SlotAssignment.GroupOne:
						wideNet.SlotMap = wideNet.SlotMap.Remove(i, 1).Insert(i, "1");
						break;
						
					case SlotAssignment.GroupOneAndData:
						wideNet.SlotMap = wideNet.SlotMap.Remove(i, 1).Insert(i, "1");
						wideNet.DataShareGroup = 1;
						break;
						
					case SlotAssignment.GroupTwo:
						wideNet.SlotMap = wideNet.SlotMap.Remove(i, 1).Insert(i, "2");
						break;
						
					case SlotAssignment.GroupTwoAndData:
						wideNet.SlotMap = wideNet.SlotMap.Remove(i, 1).Insert(i, "2");
						wideNet.DataShareGroup = 2;
						break;
						
					case SlotAssignment.Data:
						wideNet.SlotMap = wideNet.SlotMap.Remove(i, 1).Insert(i, "d");
						wideNet.DataShareGroup = 0;
						break;
				}
			}
			
			// Stores the data count whether data has its own slots or shares a group; the
			// constructor reads it back as the limit on shared slots.
			wideNet.DataLimitSlots = dataSlider.Value;
		}
		
		/// <summary>
		/// Paint helper chosen by the panel's assignment; an empty slot only turns black and draws
		/// no text.
		/// </summary>
		private void DrawMapping(Panel panel, Graphics graphics)
		{
			switch (slotMap[panel])
			{
				case SlotAssignment.None:
					panel.BackColor = Color.Black;
					break;
					
				case SlotAssignment.GroupOne:
					DrawGroupOneMapping(panel, graphics);
					break;
					
				case SlotAssignment.GroupTwo:
					DrawGroupTwoMapping(panel, graphics);
					break;
					
				case SlotAssignment.Data:
					DrawDataMapping(panel, graphics);
					break;
					
				case SlotAssignment.GroupOneAndData:
					DrawGroupOneAndDataMapping(panel, graphics);
					break;
					
				case SlotAssignment.GroupTwoAndData:
					DrawGroupTwoAndDataMapping(panel, graphics);
					break;
			}
		}
		
		/// <summary>
		/// Fills the panel blue and centres a 14-point black "1" over the whole panel.
		/// </summary>
		private void DrawGroupOneMapping(Panel panel, Graphics graphics)
		{
			panel.BackColor = Color.Blue;
			
			string text = "1";
			Font font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular);
			Brush brush = new SolidBrush(Color.Black);
			RectangleF rectangle = new RectangleF(0, 0, panel.Width, panel.Height);
			StringFormat stringFormat = new StringFormat();
			
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			
			graphics.DrawString(text, font, brush, rectangle, stringFormat);
		}
		
		/// <summary>
		/// Same as the group-one drawing, but red with "2".
		/// </summary>
		private void DrawGroupTwoMapping(Panel panel, Graphics graphics)
		{
			panel.BackColor = Color.Red;
			
			string text = "2";
			Font font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular);
			Brush brush = new SolidBrush(Color.Black);
			RectangleF rectangle = new RectangleF(0, 0, panel.Width, panel.Height);
			StringFormat stringFormat = new StringFormat();
			
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			
			graphics.DrawString(text, font, brush, rectangle, stringFormat);
		}
		
		/// <summary>
		/// Same as the group-one drawing, but green with "D".
		/// </summary>
		private void DrawDataMapping(Panel panel, Graphics graphics)
		{
			panel.BackColor = Color.Green;
			
			string text = "D";
			Font font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular);
			Brush brush = new SolidBrush(Color.Black);
			RectangleF rectangle = new RectangleF(0, 0, panel.Width, panel.Height);
			StringFormat stringFormat = new StringFormat();
			
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			
			graphics.DrawString(text, font, brush, rectangle, stringFormat);
		}
		
		/// <summary>
		/// Splits the panel along the diagonal from bottom-left to top-right. The upper-left
		/// triangle is filled blue with "1" centred in the top-left quarter, and the lower-right
		/// triangle green with "D" centred in the bottom-right quarter, both in 10-point text.
		/// </summary>
		private void DrawGroupOneAndDataMapping(Panel panel, Graphics graphics)
		{
			Pen pen = new Pen(Color.Black);
			Point[] line = new Point[2];
			line[0] = new Point(0, panel.Height);
			line[1] = new Point(panel.Width, 0);
			
			graphics.DrawLine(pen, line[0].X, line[0].Y, line[1].X, line[1].Y);
			
			Brush blueBrush = new SolidBrush(Color.Blue);
			Point[] dotOne = new Point[3];
			dotOne[0] = new Point(line[0].X, line[0].Y);
			dotOne[1] = new Point(line[1].X, line[1].Y);
			dotOne[2] = new Point(0, 0);
			
			graphics.FillPolygon(blueBrush, dotOne);
			
			string text = "1";
			Font font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
			Brush brush = new SolidBrush(Color.Black);
			RectangleF rectangle = new RectangleF(0, 0, panel.Width / 2f, panel.Height / 2f);
			StringFormat stringFormat = new StringFormat();
			
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			
			graphics.DrawString(text, font, brush, rectangle, stringFormat);
			
			Brush greenBrush = new SolidBrush(Color.Green);
			Point[] dotTwo = new Point[3];
			dotTwo[0] = new Point(line[0].X, line[0].Y);
			dotTwo[1] = new Point(line[1].X, line[1].Y);
			dotTwo[2] = new Point(panel.Width, panel.Height);
			
			graphics.FillPolygon(greenBrush, dotTwo);
			
			text = "D";
			rectangle = new RectangleF(panel.Width / 2f, panel.Height / 2f, panel.Width / 2f, panel.Height / 2f);
			
			graphics.DrawString(text, font, brush, rectangle, stringFormat);
		}
		
		/// <summary>
		/// Same diagonal split as the group-one shared slot, with the upper-left triangle red and
		/// labelled "2".
		/// </summary>
		private void DrawGroupTwoAndDataMapping(Panel panel, Graphics graphics)
		{
			Pen pen = new Pen(Color.Black);
			Point[] line = new Point[2];
			line[0] = new Point(0, panel.Height);
			line[1] = new Point(panel.Width, 0);
			
			graphics.DrawLine(pen, line[0].X, line[0].Y, line[1].X, line[1].Y);
			
			Brush redBrush = new SolidBrush(Color.Red);
			Point[] dotOne = new Point[3];
			dotOne[0] = new Point(line[0].X, line[0].Y);
			dotOne[1] = new Point(line[1].X, line[1].Y);
			dotOne[2] = new Point(0, 0);
			
			graphics.FillPolygon(redBrush, dotOne);
			
			string text = "2";
			Font font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
			Brush brush = new SolidBrush(Color.Black);
			RectangleF rectangle = new RectangleF(0, 0, panel.Width / 2f, panel.Height / 2f);
			StringFormat stringFormat = new StringFormat();
			
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			
			graphics.DrawString(text, font, brush, rectangle, stringFormat);
			
			Brush greenBrush = new SolidBrush(Color.Green);
			Point[] dotTwo = new Point[3];
			dotTwo[0] = new Point(line[0].X, line[0].Y);
			dotTwo[1] = new Point(line[1].X, line[1].Y);
			dotTwo[2] = new Point(panel.Width, panel.Height);
			
			graphics.FillPolygon(greenBrush, dotTwo);
			
			text = "D";
			rectangle = new RectangleF(panel.Width / 2f, panel.Height / 2f, panel.Width / 2f, panel.Height / 2f);
			
			graphics.DrawString(text, font, brush, rectangle, stringFormat);
		}
		
		/// <summary>
		/// The data slider needs no clamping here, since the group handlers set its maximum before
		/// it can be moved past it.
		/// </summary>
		void DataSliderValueChanged(object sender, EventArgs e)
		{
			UpdateSlotMapping();
		}

		/// <summary>
		/// Keeps both groups within six slots by lowering group one, then caps data at the largest
		/// of group two, the open slots and group one, which is the most data can take alone or by
		/// sharing one group. Example: group one 2 and group two 3 leave 1 open slot, so data may
		/// reach 3. Lowering group one here can run its own handler first.
		/// </summary>
		void GroupTwoSliderValueChanged(object sender, System.EventArgs e)
		{
			groupOneSlider.Value = Math.Min(groupOneSlider.Value, MaximumSlots - groupTwoSlider.Value);
			dataSlider.Maximum = Math.Max(groupTwoSlider.Value, Math.Max(MaximumSlots - groupOneSlider.Value - groupTwoSlider.Value, groupOneSlider.Value));
			dataSlider.Value = Math.Min(dataSlider.Value, dataSlider.Maximum);
			
			UpdateSlotMapping();
		}
		
		/// <summary>
		/// Mirror of the group-two handler, with the two groups swapped.
		/// </summary>
		void GroupOneSliderValueChanged(object sender, EventArgs e)
		{
			groupTwoSlider.Value = Math.Min(groupTwoSlider.Value, MaximumSlots - groupOneSlider.Value);
			dataSlider.Maximum = Math.Max(groupTwoSlider.Value, Math.Max(MaximumSlots - groupOneSlider.Value - groupTwoSlider.Value, groupOneSlider.Value));
			dataSlider.Value = Math.Min(dataSlider.Value, dataSlider.Maximum);
			
			UpdateSlotMapping();
		}
		
		/// <summary>
		/// Each slot panel paints itself through DrawMapping with its own assignment.
		/// </summary>
		void SlotOnePanelPaint(object sender, PaintEventArgs e)
		{
			DrawMapping(slotOnePanel, e.Graphics);
		}
		
		void SlotTwoPanelPaint(object sender, PaintEventArgs e)
		{
			DrawMapping(slotTwoPanel, e.Graphics);
		}
		
		void SlotThreePanelPaint(object sender, PaintEventArgs e)
		{
			DrawMapping(slotThreePanel, e.Graphics);
		}
		
		void SlotFourPanelPaint(object sender, PaintEventArgs e)
		{
			DrawMapping(slotFourPanel, e.Graphics);
		}
		
		void SlotFivePanelPaint(object sender, PaintEventArgs e)
		{
			DrawMapping(slotFivePanel, e.Graphics);
		}
		
		void SlotSixPanelPaint(object sender, PaintEventArgs e)
		{
			DrawMapping(slotSixPanel, e.Graphics);
		}

		/// <summary>
		/// Gives each slot panel a sixth of the width less 3 pixels and places them left to right
		/// with 3-pixel gaps; at width 600 each is 97 wide, starting at x 0, 100, 200 and so on.
		/// </summary>
		void SlotMapPanelResize(object sender, EventArgs e)
		{
			foreach (Control c in slotMapPanel.Controls)
			{
				c.Size = new Size(slotMapPanel.Width / MaximumSlots - 3, slotMapPanel.Height);
			}
			
			slotOnePanel.Location = new Point(0, 0);
			slotTwoPanel.Location = new Point(slotOnePanel.Right + 3, 0);
			slotThreePanel.Location = new Point(slotTwoPanel.Right + 3, 0);
			slotFourPanel.Location = new Point(slotThreePanel.Right + 3, 0);
			slotFivePanel.Location = new Point(slotFourPanel.Right + 3, 0);
			slotSixPanel.Location = new Point(slotFivePanel.Right + 3, 0);
		}
		
		/// <summary>
		/// Takes any RadioFillEditorScreen off the parent before navigating up, which the previous
		/// button does not do.
		/// </summary>
		void FinishButtonClick(object sender, EventArgs e)
		{
			foreach (Control c in this.Parent.Controls)
			{
				RadioFillEditorScreen radioFillEditor = c as RadioFillEditorScreen;
				if (radioFillEditor != null)
				{
					this.Parent.Controls.Remove(radioFillEditor);
				}
			}
			
			FireNavigateEvent(NavigationLocation.Up);
		}
		
		void PreviousButtonClick(object sender, EventArgs e)
		{
			FireNavigateEvent(NavigationLocation.Up);
		}
		
		/// <summary>
		/// Splits the panel width into three equal buttons, each a third of it less 10 pixels,
		/// starting at x 5 with 10-pixel gaps; at width 300 they are 90 wide at x 5, 105 and 205.
		/// </summary>
		void NavigationPanelResize(object sender, EventArgs e)
		{
			previousButton.Location = new Point(5, previousButton.Location.Y);
			previousButton.Size = new Size(navigationPanel.Width / 3 - 10, previousButton.Height);
			
			nextButton.Location = new Point(previousButton.Right + 10, previousButton.Location.Y);
			nextButton.Size = new Size(navigationPanel.Width / 3 - 10, previousButton.Height);
			
			finishButton.Location = new Point(nextButton.Right + 10, previousButton.Location.Y);
			finishButton.Size = new Size(navigationPanel.Width / 3 - 10, previousButton.Height);
		}
	}
}
