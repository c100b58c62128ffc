/*
 * Carries the text before and after a pending change. Because it is a CancelEventArgs, a handler
 * can set Cancel to ask that the change be refused. Both strings are stored exactly as given.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    public class TextChangingEventArgs : CancelEventArgs
    {
        private string m_oldText;
        private string m_newText;

        public TextChangingEventArgs(string oldText, string newText)
        {
            m_oldText = oldText;
            m_newText = newText;
        }

        public string OldText
        {
            get
            {
                return m_oldText;
            }
        }

        public string NewText
        {
            get
            {
                return m_newText;
            }
        }
    }
}
