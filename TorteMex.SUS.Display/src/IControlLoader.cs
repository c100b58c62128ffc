using System;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Interface description for a control loader.  Used by a container to allow users to load
    /// items modally on top of a window.
    /// </summary>
    public interface IControlLoader
    {
        #region Interface events

        /// <summary>
        /// LoadControl is fired when a form would like to load another control modally.
        /// </summary>
        event EventHandler<LoadControlEventArgs> LoadControl;

        #endregion
    }
}
