/*
 * Exposes one event an implementer raises to request navigation somewhere else.
 */
using System;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    public interface INavigater
    {
        #region Interface Events

        event EventHandler<NavigationRequestEventArgs> NavigationRequested;

        #endregion
    }
}
