/*
 * Holds viewer settings: a ShowPrefix flag and a MaximumValue, with no minimum, unlike the editor.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyViewer;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IHexadecimalPropertyViewer
    {
        bool ShowPrefix { get; set; }

        int MaximumValue { get; set; }
    }
}
