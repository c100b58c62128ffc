/*
 * Settable minimum, maximum and precision for editing a double value.
 */
namespace TorteMex.PPS.Core.Contracts { 
    public interface IDecimalPropertyEditor {
        double MinimumValue { get; set; }
        double MaximumValue { get; set; }
        int Precision { get; set; }
    }
}
