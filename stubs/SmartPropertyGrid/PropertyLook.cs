// Stand-in for VisualHint.SmartPropertyGrid's PropertyLook and PropertyCheckboxLook: what draws a property's
// value in its grid cell and gives the cell's tooltip. The SPG viewers derive from PropertyLook.
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace VisualHint.SmartPropertyGrid
{
    public class PropertyLook
    {
        public PropertyValue Value { get; internal set; }

        public virtual string DisplayString
        {
            get { return Value.ConvertValueToString(); }
        }

        public virtual void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
        {
            Rectangle rect = GetDisplayStringRect(graphics, valueRect, Point.Empty);
            rect.Width = valueRect.Right - rect.Left;
            Win32Calls.DrawText(graphics, drawAnotherString ?? DisplayString, ref rect, Value.Font, textColor,
                (int)(Win32Calls.DrawTextFormatFlags.DT_NOPREFIX | Win32Calls.DrawTextFormatFlags.DT_SINGLELINE
                | Win32Calls.DrawTextFormatFlags.DT_VCENTER | Win32Calls.DrawTextFormatFlags.DT_END_ELLIPSIS));
        }

        public virtual Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point)
        {
            Rectangle rect = valueRect;
            rect.X += Value.Grid.GlobalTextMargin;
            rect.Width = Win32Calls.GetTextExtent(graphics, DisplayString, Value.Font).Width;
            return rect;
        }

        public virtual string GetTooltipString(int line)
        {
            return DisplayString;
        }

        public virtual Size GetTooltipStringSize(Graphics graphics, Rectangle valueRect, Point point, int line)
        {
            return Win32Calls.GetTextExtent(graphics, GetTooltipString(line), Value.Font);
        }
    }

    /// <summary>Draws a boolean value as a check box, a [Flags] enumeration as a check box a flag with its text.</summary>
    public class PropertyCheckboxLook : PropertyLook
    {
        public override void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
        {
            if (PropertyEditor.PropertyCheckboxFeel.IsFlags(Value))
            {
                int left = valueRect.Left + Value.Grid.GlobalTextMargin;
                long flags = System.Convert.ToInt64(Value.GetValue());
                foreach (object flag in PropertyEditor.PropertyCheckboxFeel.Flags(Value))
                {
                    long bit = System.Convert.ToInt64(flag);
                    CheckBoxState flagState = (flags & bit) == bit ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
                    Size glyph = CheckBoxRenderer.GetGlyphSize(graphics, flagState);
                    CheckBoxRenderer.DrawCheckBox(graphics, new Point(left, valueRect.Top + (valueRect.Height - glyph.Height) / 2), flagState);
                    string text = PropertyEditor.PropertyCheckboxFeel.FlagText(Value, flag);
                    Rectangle textRect = new Rectangle(left + glyph.Width + 2, valueRect.Top, Win32Calls.GetTextExtent(graphics, text, Value.Font).Width, valueRect.Height);
                    Win32Calls.DrawText(graphics, text, ref textRect, Value.Font, textColor,
                        (int)(Win32Calls.DrawTextFormatFlags.DT_NOPREFIX | Win32Calls.DrawTextFormatFlags.DT_SINGLELINE | Win32Calls.DrawTextFormatFlags.DT_VCENTER));
                    left = textRect.Right + 6;
                }
                return;
            }
            CheckBoxState state = multipleTexts ? CheckBoxState.MixedNormal
                : (true.Equals(Value.GetValue()) ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
            Size size = CheckBoxRenderer.GetGlyphSize(graphics, state);
            CheckBoxRenderer.DrawCheckBox(graphics, new Point(valueRect.Left + Value.Grid.GlobalTextMargin, valueRect.Top + (valueRect.Height - size.Height) / 2), state);
        }
    }
}
