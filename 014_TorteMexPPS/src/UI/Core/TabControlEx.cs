/*
 * Intercepts command keys so that, while DisableCtrlTab is true, the Ctrl+Tab page shortcut never
 * reaches the base TabControl.
 */
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Tab control that can disable switching tabs with Ctrl+Tab.
    /// </summary>
    public class TabControlEx : TabControl
    {
        const int CTRL_TAB = (int)(Keys.Tab | Keys.Control);

        protected bool m_disableCtrlTab = false;
        public TabControlEx()
        {
        }

        public bool DisableCtrlTab
        {
            get { return m_disableCtrlTab; }
            set { m_disableCtrlTab = value; }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool bIsSimDriver = true;
            // The masks also match Ctrl+Shift+Tab, so backward switching is blocked too; returning
            // true below marks the key as handled.
            if ((keyData & Keys.Tab) == Keys.Tab &&
                ((keyData & Keys.Control) == Keys.Control) && m_disableCtrlTab == true)
            {
                bIsSimDriver = false;
            }

            if (bIsSimDriver == false)
            {
                // Disable switch tabs by ctrl+tab
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
