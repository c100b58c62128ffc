/*
 * Paints an IP address range in a property grid cell as two stacked rows, with the start address
 * above the end address, each drawn octet by octet with dot separators in between. The text comes
 * from DisplayString, which holds both addresses joined by InPlaceIPAddressRangeControl.Separator.
 * Layout metrics are taken from the in-place range control so the painted value lines up with that
 * editor. The per-octet enabled flags are set from outside through the properties and only choose
 * between the normal text colour and the system gray text colour. The tooltip shows the raw
 * display string, measured with the value font.
 */
using System;
using VisualHint.SmartPropertyGrid;
using Win32Calls = VisualHint.SmartPropertyGrid.Win32Calls;
using System.Drawing;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.Validation;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using System.Windows.Forms;
using TorteMex.PPS.SPG.Core;



namespace TorteMex.PPS.Plugin.SPG.Viewers
{
    public class IPAddressRangePropertyViewer : PropertyViewer, IIPAddressRangePropertyViewer
    {
        // DT_CENTER | DT_VCENTER | DT_SINGLELINE | DT_NOPREFIX
        private const int TextFormat = 0x825;

        public IPAddressRangePropertyViewer():base()
        {
        }

        /// <summary>
        /// Start-address flags (1_x) and end-address flags (2_x); OnDraw reads them only to pick
        /// each octet's colour, never the colour of the separators.
        /// </summary>
        private bool m_octet1_1Enabled = true;
        private bool m_octet1_2Enabled = true;
        private bool m_octet1_3Enabled = true;
        private bool m_octet1_4Enabled = true;
        private bool m_octet2_1Enabled = true;
        private bool m_octet2_2Enabled = true;
        private bool m_octet2_3Enabled = true;
        private bool m_octet2_4Enabled = true;

        public bool Octet1_1Enabled
        {
            get { return m_octet1_1Enabled; }
            set { m_octet1_1Enabled = value; }
        }

        public bool Octet1_2Enabled
        {
            get { return m_octet1_2Enabled; }
            set { m_octet1_2Enabled = value; }
        }

        public bool Octet1_3Enabled
        {
            get { return m_octet1_3Enabled; }
            set { m_octet1_3Enabled = value; }
        }

        public bool Octet1_4Enabled
        {
            get { return m_octet1_4Enabled; }
            set { m_octet1_4Enabled = value; }
        }

        public bool Octet2_1Enabled
        {
            get { return m_octet2_1Enabled; }
            set { m_octet2_1Enabled = value; }
        }

        public bool Octet2_2Enabled
        {
            get { return m_octet2_2Enabled; }
            set { m_octet2_2Enabled = value; }
        }

        public bool Octet2_3Enabled
        {
            get { return m_octet2_3Enabled; }
            set { m_octet2_3Enabled = value; }
        }

        public bool Octet2_4Enabled
        {
            get { return m_octet2_4Enabled; }
            set { m_octet2_4Enabled = value; }
        	
        }

        /// <summary>
        /// Draw the IP address
        /// </summary>
        /// <param name="valueRect">The value rect.</param>
        /// <param name="drawAnotherString">The string representation of the state of the property.</param>
        /// <param name="multipleTexts">If true, that means the property has multi-lines text in the drop-down zone.</param>

        public override void OnDraw(Graphics graphics, System.Drawing.Rectangle valueRect,
            System.Drawing.Color textColor, PropertyEnumerator propEnum,
            string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
        {
            //split up the string into two addresses.

            //OCTET 1 = "...."
            //OCTET 2 = "...."

            if (this.DisplayString != string.Empty)
            {
                
                //Split Octate 1 and 2
                string[] splitString = this.DisplayString.Split(InPlaceIPAddressRangeControl.Separator);
                // Nothing is drawn when DisplayString is empty; otherwise the part before the
                // range separator is the start address.
                string octate1 = splitString[0];
                // Without a second part, the end address becomes three dot separators, "...",
                // which splits into four empty strings, so the bottom row still gets four blank
                // octet boxes and its dots.
                string octate2 = splitString.Length > 1 ? splitString[1] : new string(InPlaceIPAddressRangeControl.DotSeparator, 3);

               
                // Each address must yield at least four fields, since indexes 0 to 3 are read
                // below without a length check.
                string[] splitOctate1 = octate1.Split(InPlaceIPAddressRangeControl.DotSeparator); // OCTED1 = OCT1.OCT2.OCT3.OCT4
                string[] splitOctate2 = octate2.Split(InPlaceIPAddressRangeControl.DotSeparator);
                

                //Draw OCT1.OCT2.OCT3.OCT4........

                //Octate 1 Octet 1
                Rectangle valueRectMFRMinOctet1 = new Rectangle(valueRect.Left + InPlaceIPAddressRangeControl.LeftMargin - 1, valueRect.Top + 1, InPlaceIPAddressRangeControl.OctetWidth, InPlaceIPAddressRangeControl.StandartHeight);
                // The first octet box starts LeftMargin - 1 pixels from the cell's left edge and
                // one pixel below its top, using the range control's OctetWidth and
                // StandartHeight; every later box in the row copies its top and height.
                Win32Calls.DrawText(graphics, splitOctate1[0], ref valueRectMFRMinOctet1, this.Value.Font, this.Octet1_1Enabled ? textColor : SystemColors.GrayText, TextFormat);

                //Octate 1 Separator 1
                Rectangle valueRectMFRSeparator1 = new Rectangle(valueRectMFRMinOctet1.Right + InPlaceIPAddressRangeControl.Spacing - InPlaceIPAddressRangeControl.Offset, valueRectMFRMinOctet1.Top, InPlaceIPAddressRangeControl.Spacing, valueRectMFRMinOctet1.Height);
                // Separators always use textColor, even between disabled octets, and sit Offset
                // pixels left of where the next octet begins, in a box Spacing pixels wide.
                Win32Calls.DrawText(graphics, InPlaceIPAddressRangeControl.DotSeparator.ToString(), ref valueRectMFRSeparator1, this.Value.Font, textColor, TextFormat);

                //Octate 1 Octet 2
                Rectangle valueRectMFRMinOctet2 = new Rectangle(valueRectMFRMinOctet1.Right + InPlaceIPAddressRangeControl.Spacing, valueRectMFRMinOctet1.Top, InPlaceIPAddressRangeControl.OctetWidth, valueRectMFRMinOctet1.Height);
                // Each following octet starts Spacing pixels after the previous box's Right, so
                // with OctetWidth w and Spacing s the four octets begin at x, x+w+s, x+2(w+s) and
                // x+3(w+s).
                Win32Calls.DrawText(graphics, splitOctate1[1], ref valueRectMFRMinOctet2, this.Value.Font, this.Octet1_2Enabled ? textColor : SystemColors.GrayText, TextFormat);

                //Octate 1 Separator 2
                Rectangle valueRectMFRSeparator2 = new Rectangle(valueRectMFRMinOctet2.Right + InPlaceIPAddressRangeControl.Spacing - InPlaceIPAddressRangeControl.Offset, valueRectMFRMinOctet2.Top, InPlaceIPAddressRangeControl.Spacing, valueRectMFRMinOctet2.Height);
                // Same separator placement as the first, tied to the second octet's box.
                Win32Calls.DrawText(graphics, InPlaceIPAddressRangeControl.DotSeparator.ToString(), ref valueRectMFRSeparator2, this.Value.Font, textColor, TextFormat);

                //Octate 1 Octet 3
                Rectangle valueRectMFRMinOctet3 = new Rectangle(valueRectMFRMinOctet2.Right + InPlaceIPAddressRangeControl.Spacing, valueRectMFRMinOctet2.Top, InPlaceIPAddressRangeControl.OctetWidth, valueRectMFRMinOctet2.Height);
               Win32Calls.DrawText(graphics, splitOctate1[2], ref valueRectMFRMinOctet3, this.Value.Font, this.Octet1_3Enabled ? textColor : SystemColors.GrayText, TextFormat);

               //Octate 1 Separator 3
               Rectangle valueRectMFRSeparator3 = new Rectangle(valueRectMFRMinOctet3.Right + InPlaceIPAddressRangeControl.Spacing - InPlaceIPAddressRangeControl.Offset, valueRectMFRMinOctet3.Top, InPlaceIPAddressRangeControl.Spacing, valueRectMFRMinOctet3.Height);
               Win32Calls.DrawText(graphics, InPlaceIPAddressRangeControl.DotSeparator.ToString(), ref valueRectMFRSeparator3, this.Value.Font, textColor, TextFormat);

               //Octate 1 Octet 4
               Rectangle valueRectMFRMinOctet4 = new Rectangle(valueRectMFRMinOctet3.Right + InPlaceIPAddressRangeControl.Spacing, valueRectMFRMinOctet3.Top, InPlaceIPAddressRangeControl.OctetWidth, valueRectMFRMinOctet3.Height);
               // Last start-address octet; its Bottom is where the end-address row begins.
               Win32Calls.DrawText(graphics, splitOctate1[3], ref valueRectMFRMinOctet4, this.Value.Font, this.Octet1_4Enabled ? textColor : SystemColors.GrayText, TextFormat);

               
               //Draw OCT1.OCT2.OCT3.OCT4

               //Octate 2 Octet 1
               Rectangle valueRectMFRMaxOctet1 = new Rectangle(valueRect.Left + InPlaceIPAddressRangeControl.LeftMargin - 1, valueRectMFRMinOctet4.Bottom, InPlaceIPAddressRangeControl.OctetWidth, valueRectMFRMinOctet4.Height);
               // The end row restarts at the same left position and begins at the bottom of the
               // start row, so the rows stack with no gap and the second one begins StandartHeight
               // + 1 pixels below the cell's top.
               Win32Calls.DrawText(graphics, splitOctate2[0], ref valueRectMFRMaxOctet1, this.Value.Font, this.Octet2_1Enabled ? textColor : SystemColors.GrayText, TextFormat);

               //Octate 2 Separator 1
               Rectangle valueRectMFRSeparator4 = new Rectangle(valueRectMFRMaxOctet1.Right + InPlaceIPAddressRangeControl.Spacing - InPlaceIPAddressRangeControl.Offset, valueRectMFRMaxOctet1.Top, InPlaceIPAddressRangeControl.Spacing, valueRectMFRMaxOctet1.Height);
               Win32Calls.DrawText(graphics, InPlaceIPAddressRangeControl.DotSeparator.ToString(), ref valueRectMFRSeparator4, this.Value.Font, textColor, TextFormat);

               //Octate 2 Octet 2
               Rectangle valueRectMFRMaxOctet2 = new Rectangle(valueRectMFRMaxOctet1.Right + InPlaceIPAddressRangeControl.Spacing, valueRectMFRMaxOctet1.Top, InPlaceIPAddressRangeControl.OctetWidth, valueRectMFRMaxOctet1.Height);
               // End-row octets turn gray only from their own Octet2_x flags, independent of the
               // start row's flags.
               Win32Calls.DrawText(graphics, splitOctate2[1], ref valueRectMFRMaxOctet2, this.Value.Font, this.Octet2_2Enabled ? textColor : SystemColors.GrayText, TextFormat);

               //Octate 2 Separator 2
               Rectangle valueRectMFRSeparator5 = new Rectangle(valueRectMFRMaxOctet2.Right + InPlaceIPAddressRangeControl.Spacing - InPlaceIPAddressRangeControl.Offset, valueRectMFRMaxOctet2.Top, InPlaceIPAddressRangeControl.Spacing, valueRectMFRMaxOctet2.Height);
               Win32Calls.DrawText(graphics, InPlaceIPAddressRangeControl.DotSeparator.ToString(), ref valueRectMFRSeparator5, this.Value.Font, textColor, TextFormat);

               //Octate 2 Octet 3
               Rectangle valueRectMFRMaxOctet3 = new Rectangle(valueRectMFRMaxOctet2.Right + InPlaceIPAddressRangeControl.Spacing, valueRectMFRMaxOctet2.Top, InPlaceIPAddressRangeControl.OctetWidth, valueRectMFRMaxOctet2.Height);
               Win32Calls.DrawText(graphics, splitOctate2[2], ref valueRectMFRMaxOctet3, this.Value.Font, this.Octet2_3Enabled ? textColor : SystemColors.GrayText, TextFormat);

               //Octate 2 Separator 3
               Rectangle valueRectMFRSeparator6 = new Rectangle(valueRectMFRMaxOctet3.Right + InPlaceIPAddressRangeControl.Spacing - InPlaceIPAddressRangeControl.Offset, valueRectMFRMaxOctet3.Top, InPlaceIPAddressRangeControl.Spacing, valueRectMFRMaxOctet3.Height);
               Win32Calls.DrawText(graphics, InPlaceIPAddressRangeControl.DotSeparator.ToString(), ref valueRectMFRSeparator6, this.Value.Font, textColor, TextFormat);

               //Octate 2 Octet 4
               Rectangle valueRectMFRMaxOctet4 = new Rectangle(valueRectMFRMaxOctet3.Right + InPlaceIPAddressRangeControl.Spacing, valueRectMFRMaxOctet3.Top, InPlaceIPAddressRangeControl.OctetWidth, valueRectMFRMaxOctet3.Height);
               Win32Calls.DrawText(graphics, splitOctate2[3], ref valueRectMFRMaxOctet4, this.Value.Font, this.Octet2_4Enabled ? textColor : SystemColors.GrayText, TextFormat);
            }
        }

       
        /// <summary>
        /// Gets the item rect.
        /// </summary>
        /// <param name="valueRect">The value rect.</param>
        /// <param name="point">The position.</param>
        /// <returns>The item rect.</returns>
        public override Rectangle GetDisplayStringRect(Graphics graphics, System.Drawing.Rectangle valueRect, System.Drawing.Point point)
        {

            // Measured with the single-address control's metrics rather than the range control's:
            // four octets plus three spacings wide, so OctetWidth 20 and Spacing 6 give 98 pixels,
            // at the full cell height.
            Rectangle itemRect = new Rectangle(valueRect.Left + InPlaceIPAddressControl.LeftMargin, valueRect.Top,
                InPlaceIPAddressControl.OctetWidth * 4 + InPlaceIPAddressControl.Spacing * 3, valueRect.Height);

            // Each call also stores the computed rectangle in the static
            // InPlaceIPAddressRangeControl.ClientHeight, a value shared across all viewer
            // instances.
            InPlaceIPAddressRangeControl.ClientHeight = itemRect;

            return itemRect;
        }


        /// <summary>
        /// Gets the tooltip string.
        /// </summary>
        /// <param name="line">The line or column, depending on what made the tooltip appear.</param>
        /// <returns>Tooltip string. If string.Empty, there's no tooltip.</returns>
        public override string GetTooltipString(int line)
        {
            // Ignores line and returns the whole display string, so the tooltip shows both
            // addresses with the raw range separator between them.
            return this.DisplayString;
        }

        /// <summary>
        /// Gets the size of the tooltip.
        /// </summary>
        public override Size GetTooltipStringSize(Graphics graphics, Rectangle valueRect, Point point, int line)
        {
            // Measures the same text that GetTooltipString returns, using the value font, so the
            // tooltip box is sized to that string.
            return Win32Calls.GetTextExtent(graphics, this.GetTooltipString(0), this.Value.Font);
        }
    }
}
