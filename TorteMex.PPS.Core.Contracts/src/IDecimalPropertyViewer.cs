/*
 * Settable precision for showing a decimal value.
 */
namespace TorteMex.PPS.Core.Contracts { 
    public interface IDecimalPropertyViewer {
        int Precision { get; set; }
    }
}
