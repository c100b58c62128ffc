/*
 * Exposes one event an implementer raises to request loading a content window.
 */
using System;
using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    public interface IContentWindowLoader
    {
        #region Interface Events

        event EventHandler<LoadContentWindowEventArgs> LoadItem;

        #endregion
    }
}
