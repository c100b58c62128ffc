using System;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// Delegate that represents the TextChanging Event Handler.
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">TextChangingEventArgs that contain the event data</param>
    public delegate void TextChangingEventHandler(object sender, TextChangingEventArgs e);
}
