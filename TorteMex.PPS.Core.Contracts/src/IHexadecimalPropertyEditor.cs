/*
 * Holds settable integer minimum and maximum bounds for a hexadecimal property editor.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.CPA.Contracts.Properties;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyValidator;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyViewer;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyEditor;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IHexadecimalPropertyEditor
    {
        /// <summary>
        /// The two bounds have independent setters, so this contract imposes no ordering between
        /// them.
        /// </summary>
        int MinimumValue { get; set; }
        int MaximumValue { get; set; }
    }
}
