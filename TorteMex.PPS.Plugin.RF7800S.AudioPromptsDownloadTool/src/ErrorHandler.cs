/*
 * Handles a radio exception according to its severity. A DISCONNECT severity disconnects the radio
 * without telling the user. Any other severity shows the exception message in a warning box.
 */
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    using CPS.Core;

    using TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool.Properties;
    using TorteMex.PPS.Plugin.RF7800S.Core;

    public static class ErrorHandler
    {
        public static void HandleRadioException(RadioException radioException, SPRRadio theRadio)
        {
            if( radioException.Severity == Severity.DISCONNECT)
            {
                RemoveBadRadio( theRadio);
            }
            else
            {
                ShowMessage( radioException.Message);
            }
        }
        public static void ShowMessage(string errorMessage)
        {
            // MessageBox.Show is modal, so the calling thread waits here until the user presses
            // OK.
            MessageBox.Show(errorMessage, Resources.GenericMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        private static void RemoveBadRadio(SPRRadio badRadio)
        {
            // we've received a "disconnected" error indicating the device is unusable.  Become silent.
            badRadio.Disconnect();
        }

    }
}
