using System.Windows.Forms;
using TorteMex.SUS.Display.Properties;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Interfaces;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// A class that handles resolving exceptions found by the radio
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// Based on the severity of the exception, ErrorHandler will attempt to
        /// resolve issues so that the application can recover.
        /// </summary>
        /// <param name="radioException">The exception to handle</param>
        public static void HandleRadioException(RadioException radioException, SPRRadio theRadio)
        {
            // Severe disconnects the radio without a message. Every other severity, Warning
            // included, shows the exception text. The upload screen filters out Warning before
            // calling here.
            switch (radioException.Severity)
            {
                case Severity.Severe:
                    ErrorHandler.RemoveBadRadio(theRadio);

                    break;

                default:

                    ErrorHandler.ShowMessage(radioException.Message);

                    break;
            }
        }

        /// <summary>
        /// Centralized place to display errors to the radio read/write UI
        /// </summary>
        /// <param name="errorMessage">The message to display to the user</param>
        public static void ShowMessage(string errorMessage)
        {
            // Blocks the calling thread until the user closes the box.
            MessageBox.Show(
                errorMessage,
                Resources.GenericMessageBoxCaption,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Something bad happened, so disconnect the radio that has an issue.
        /// </summary>
        private static void RemoveBadRadio(SPRRadio badRadio)
        {
            // badRadio must not be null.
            badRadio.Disconnect();
        }
    }
}
