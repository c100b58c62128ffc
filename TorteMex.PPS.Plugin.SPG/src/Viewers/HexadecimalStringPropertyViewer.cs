/*
 * Draws a six-part colon-separated hexadecimal value in a property grid cell when it is not being
 * edited, reusing the spacing constants of InPlaceHexadecimalStringControl so the drawn parts line
 * up closely with the editor's boxes. The display string comes from the property value's ToString,
 * and OnDraw splits it on the shared separator and draws each part in its own fixed-width
 * rectangle with a colon between neighbours. Six per-octet flags, all true by default, choose
 * between the caller's text colour and the system gray text colour for each part. The tooltip
 * shows the whole display string.
 */
using System;
using System.Drawing;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;

namespace TorteMex.PPS.Plugin.SPG.Viewers
{
    public class HexadecimalStringPropertyViewer : TextPropertyViewer, TorteMex.PPS.Core.Contracts.IHexadecimalStringPropertyViewer
    {

        #region Members

        /// <summary>
        /// These flags are stored settings only; OnDraw reads the six octet flags on every paint to
        /// choose each part's colour.
        /// </summary>
        private bool m_showPrefix       = true;
        private bool m_octet1Enabled    = true;
        private bool m_octet2Enabled    = true;
        private bool m_octet3Enabled    = true;
        private bool m_octet4Enabled    = true;
        private bool m_octet5Enabled    = true;
        private bool m_octet6Enabled    = true;

        #endregion Members

        #region Methods

        public HexadecimalStringPropertyViewer()
            : base()
        {
        }

        #endregion Methods

        #region Properties

        public bool ShowPrefix
        {
            get { return m_showPrefix; }
            set { m_showPrefix = value; }
        }
        
        public bool Octet1Enabled
        {
            get { return m_octet1Enabled; }
            set { m_octet1Enabled = value; }
        }
        
        public bool Octet2Enabled
        {
            get { return m_octet2Enabled; }
            set { m_octet2Enabled = value; }
        }

        public bool Octet3Enabled
        {
            get { return m_octet3Enabled; }
            set { m_octet3Enabled = value; }
        }

        public bool Octet4Enabled
        {
            get { return m_octet4Enabled; }
            set { m_octet4Enabled = value; }
        }

        public bool Octet5Enabled
        {
            get { return m_octet5Enabled; }
            set { m_octet5Enabled = value; }
        }

        public bool Octet6Enabled
        {
            get { return m_octet6Enabled; }
            set { m_octet6Enabled = value; }
        }

        /// <summary>
        /// A null property value yields an empty string, which OnDraw then treats as nothing to
        /// draw.
        /// </summary>
        protected override string GenerateDisplayString()
        {
            string text = null;
            object propertyValue = Value.GetValue();
            if (propertyValue != null)
            {
                text = propertyValue.ToString();
            }
            return (text == null) ? string.Empty : text;
        }

        #endregion Properties

        #region IPropertyViewer Members

        /// <summary>
        /// An empty display string draws nothing. Otherwise the string is split on the shared
        /// separator and six parts are indexed, so drawing relies on the string holding at least
        /// six parts.
        /// </summary>
        public override void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
        {
            if (DisplayString != string.Empty)
            {
                string[] octets = DisplayString.Split(InPlaceHexadecimalStringControl.Separator);

                // Part rectangles start one pixel left of and one pixel below the editor's
                // segments: with LeftMargin 4, OctetWidth 20 and Spacing 3 they begin at left+3,
                // +26, +49, +72, +95 and +118, each 20 wide.
                Rectangle rect1 = new Rectangle(valueRect.Left + InPlaceHexadecimalStringControl.LeftMargin - 1, valueRect.Top + 1, InPlaceHexadecimalStringControl.OctetWidth, valueRect.Height);
                // The flags centre the text both ways on a single line and stop an ampersand being
                // read as a mnemonic prefix; a part whose octet flag is off is drawn in
                // SystemColors.GrayText.
                Win32Calls.DrawText(graphics, octets[0], ref rect1, Value.Font, Octet1Enabled ? textColor : SystemColors.GrayText, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                // Each separator rectangle starts where the preceding part ends, because Spacing
                // minus Offset is zero with the current constants, and is Spacing pixels wide so
                // it fills the gap. Separators always use textColor, whatever the octet flags say.
                Rectangle rect2 = new Rectangle(rect1.Right + InPlaceHexadecimalStringControl.Spacing - InPlaceHexadecimalStringControl.Offset, rect1.Top, InPlaceHexadecimalStringControl.Spacing, rect1.Height);
                Win32Calls.DrawText(graphics, InPlaceHexadecimalStringControl.Separator.ToString(), ref rect2, Value.Font, textColor, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect3 = new Rectangle(rect1.Right + InPlaceHexadecimalStringControl.Spacing, rect1.Top, InPlaceHexadecimalStringControl.OctetWidth, rect1.Height);
                Win32Calls.DrawText(graphics, octets[1], ref rect3, Value.Font, Octet2Enabled ? textColor : SystemColors.GrayText, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect4 = new Rectangle(rect3.Right + InPlaceHexadecimalStringControl.Spacing - InPlaceHexadecimalStringControl.Offset, rect3.Top, InPlaceHexadecimalStringControl.Spacing, rect3.Height);
                Win32Calls.DrawText(graphics, InPlaceHexadecimalStringControl.Separator.ToString(), ref rect4, Value.Font, textColor, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect5 = new Rectangle(rect3.Right + InPlaceHexadecimalStringControl.Spacing, rect3.Top, InPlaceHexadecimalStringControl.OctetWidth, rect3.Height);
                Win32Calls.DrawText(graphics, octets[2], ref rect5, Value.Font, Octet3Enabled ? textColor : SystemColors.GrayText, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect6 = new Rectangle(rect5.Right + InPlaceHexadecimalStringControl.Spacing - InPlaceHexadecimalStringControl.Offset, rect5.Top, InPlaceHexadecimalStringControl.Spacing, rect5.Height);
                Win32Calls.DrawText(graphics, InPlaceHexadecimalStringControl.Separator.ToString(), ref rect6, Value.Font, textColor, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect7 = new Rectangle(rect5.Right + InPlaceHexadecimalStringControl.Spacing, rect5.Top, InPlaceHexadecimalStringControl.OctetWidth, rect5.Height);
                Win32Calls.DrawText(graphics, octets[3], ref rect7, Value.Font, Octet4Enabled ? textColor : SystemColors.GrayText, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect8 = new Rectangle(rect7.Right + InPlaceHexadecimalStringControl.Spacing - InPlaceHexadecimalStringControl.Offset, rect7.Top, InPlaceHexadecimalStringControl.Spacing, rect7.Height);
                Win32Calls.DrawText(graphics, InPlaceHexadecimalStringControl.Separator.ToString(), ref rect8, Value.Font, textColor, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect9 = new Rectangle(rect7.Right + InPlaceHexadecimalStringControl.Spacing, rect7.Top, InPlaceHexadecimalStringControl.OctetWidth, rect7.Height);
                Win32Calls.DrawText(graphics, octets[4], ref rect9, Value.Font, Octet5Enabled ? textColor : SystemColors.GrayText, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect10 = new Rectangle(rect9.Right + InPlaceHexadecimalStringControl.Spacing - InPlaceHexadecimalStringControl.Offset, rect9.Top, InPlaceHexadecimalStringControl.Spacing, rect9.Height);
                Win32Calls.DrawText(graphics, InPlaceHexadecimalStringControl.Separator.ToString(), ref rect10, Value.Font, textColor, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));

                Rectangle rect11 = new Rectangle(rect9.Right + InPlaceHexadecimalStringControl.Spacing, rect9.Top, InPlaceHexadecimalStringControl.OctetWidth, rect9.Height);
                Win32Calls.DrawText(graphics, octets[5], ref rect11, Value.Font, Octet6Enabled ? textColor : SystemColors.GrayText, (int)(Win32Calls.DTFlags.DT_VCENTER | Win32Calls.DTFlags.DT_CENTER | Win32Calls.DTFlags.DT_NOPREFIX | Win32Calls.DTFlags.DT_SINGLELINE));
            }
        }

        /// <summary>
        /// With the shared constants this rectangle starts 4 pixels into the value cell, spans its
        /// full height and is 4 * 20 + 3 * 3 = 89 pixels wide.
        /// </summary>
        public override Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point)
        {
            return new Rectangle(valueRect.Left + InPlaceHexadecimalStringControl.LeftMargin, valueRect.Top, (InPlaceHexadecimalStringControl.OctetWidth * 4) + (InPlaceHexadecimalStringControl.Spacing * 3), valueRect.Height);                    
        }

        /// <summary>
        /// Every tooltip line is the whole display string.
        /// </summary>
        public override string GetTooltipString(int line)
        {
            return DisplayString;
        }

        /// <summary>
        /// Measures the line-0 tooltip text in the value's font, whatever line is asked for.
        /// </summary>
        public override Size GetTooltipStringSize(Graphics graphics, Rectangle valueRect, Point point, int line)
        {
            return Win32Calls.GetTextExtent(graphics, GetTooltipString(0), Value.Font);
        }

        #endregion IPropertyViewer Members
    }
}
