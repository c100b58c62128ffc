/*
 * Subclasses the imported PropertyGrid without adding any behavior to it.
 */
using VisualHint.SmartPropertyGrid;

namespace TorteMex.PPS.Plugin.TGW2.Core
{
    public class MyPropertyGrid : PropertyGrid
    {
        public MyPropertyGrid()
            : base()
        {

        }
    }    
}
