using System.Windows.Forms;

namespace GarleNex
{
    /// <summary>
    /// Each view supplies a UserControl for the host to place. Shutdown is called once when the
    /// application exits, and Draw and RefreshSettings are expected only before that.
    /// </summary>
    public interface ISAView
    {
        /// <summary>
        /// The main display of the view which must be an instance of a .NET UserControl.
        /// </summary>
        UserControl MainDisplay { get;}

        /// <summary>
        /// Tells the view to draw its display.
        /// </summary>
        void Draw();

        /// <summary>
        /// Tells the display to fetch new display settings and refresh its display.
        /// </summary>
        void RefreshSettings();

        /// <summary>
        /// Tells the display that the main application is shutting down.
        /// </summary>
        void Shutdown();
    }
}
