using System.Windows.Forms;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Navigation targets: the home screen, or one level up.
    /// </summary>
    public enum NavigationLocation
    {
        Home,
        Up,
        // the PDA program's main form names one level up Back
        Back = Up
    }
}
