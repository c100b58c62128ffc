/*
 * Event handler delegate in the sender-plus-arguments pattern, carrying BindTypeEventArgs.
 */
using System;

namespace TorteMex.PPS.Utility
{
    #region EventHandler
    public delegate void BindTypeEventHandler(object sender, BindTypeEventArgs e);
    #endregion
}
