// Stands in for Microsoft.WindowsCE.Forms.InputPanel of the .NET Compact Framework: the soft input
// panel (the on-screen keyboard) of a Windows CE device, with the members the PDA program (028) calls.
// This machine has no soft input panel, so it takes up no room on the screen: its bounds are empty
// whether it is enabled or not.
using System;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : Component
    {
        private bool enabled;

        /// <summary>Raised when the panel is shown or hidden.</summary>
        public event EventHandler EnabledChanged;

        /// <summary>Whether the panel is shown.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    EnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The screen area the shown panel covers: none, as there is no panel to show.</summary>
        public Rectangle Bounds
        {
            get { return Rectangle.Empty; }
        }
    }
}
