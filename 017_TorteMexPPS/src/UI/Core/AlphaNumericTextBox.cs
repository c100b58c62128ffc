using System.ComponentModel;
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// A text box that takes digits, and letters and white space when allowed; other typed
    /// characters are refused.
    /// </summary>
    public class AlphaNumericTextBox : TextBox
    {
        private bool m_allowLetters = true;
        private bool m_allowWhiteSpace = true;

        [DefaultValue(true)]
        [Description("Whether letters may be typed.")]
        public bool AllowLetters
        {
            get { return m_allowLetters; }
            set { m_allowLetters = value; }
        }

        [DefaultValue(true)]
        [Description("Whether white space may be typed.")]
        public bool AllowWhiteSpace
        {
            get { return m_allowWhiteSpace; }
            set { m_allowWhiteSpace = value; }
        }

        /// <summary>
        /// Digits always; letters and white space as allowed.
        /// </summary>
        protected virtual bool IsValidChar(char c)
        {
            return char.IsDigit(c)
                || (m_allowLetters && char.IsLetter(c))
                || (m_allowWhiteSpace && char.IsWhiteSpace(c));
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control characters such as Backspace and Ctrl+V are not filtered.
            if (!char.IsControl(e.KeyChar) && !IsValidChar(e.KeyChar))
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
