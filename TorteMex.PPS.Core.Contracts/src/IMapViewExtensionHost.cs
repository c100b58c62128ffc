using System.Collections.Generic;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    // 
    // An interface for an IMapView that will accept extensions
    //
    public interface IMapViewExtensionHost : IMapView
    {
        /// <summary>
        /// The extensions attached to this host.
        /// </summary>
        IEnumerable<IMapViewExtension> Extensions { get; }
        /// <summary>
        /// Lets an extension add its own controls to the host map view's tool strip.
        /// </summary>
        void AddToolStripItem(ToolStripItem item);
    }
}
