/*
 * Icon kinds Error and Warning; Error is zero, so it is the default.
 */
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    public enum TextBoxExIconType { Error, Warning }
}
