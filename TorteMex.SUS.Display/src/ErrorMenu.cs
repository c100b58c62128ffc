using System.Windows.Forms;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.Display;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using Microsoft.Win32;
using TorteMex.SUS.UserHelp;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// In the interest of making the code more type-safe, using a single delegate that contains both the message
    /// and the error state caused more complexity than anticipated. It was decided to use two different delegates.
    /// One for StatusChanged the other for ErrorChanged.
    /// </summary>
    /// <param name="messageForState">A string that should be displayed</param>
    internal delegate void StateChangeDelegate(string messageForState);

    /// <summary>
    /// This is an internal delegate used to update the error status from any thread.
    /// </summary>
    /// <param name="messageForState">A string that should be displayed</param>
    /// <param name="errorDetails">Details about the error.</param>
    internal delegate void ErrorStateChangeDelegate(string messageForState, string errorDetails);
}
