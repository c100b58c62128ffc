using System;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Carries the control that an IControlLoader asks its host to show on top of the current
    /// screen.
    /// </summary>
    public class LoadControlEventArgs : EventArgs
    {
        private Control controlToLoad;

        public Control ControlToLoad
        {
            get { return this.controlToLoad; }
        }

        public LoadControlEventArgs(Control controlToLoad)
        {
            this.controlToLoad = controlToLoad;
        }
    }
}
