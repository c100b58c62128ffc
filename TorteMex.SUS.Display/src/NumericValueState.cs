/*
 * Lists the outcomes of checking a numeric entry: valid, above or below range, empty, or
 * unparseable.
 */
using System.Windows.Forms;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Firmware;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.UserHelp;

namespace TorteMex.SUS.Display
{
    public enum NumericValueState
    {
        OK,
        TooLarge,
        TooSmall,
        Blank,
        NotANumber
    }
}
