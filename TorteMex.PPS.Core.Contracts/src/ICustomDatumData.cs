/*
 * Settable datum parameters: semi-major axis and inverse flattening as doubles, and X, Y and Z
 * deltas as ints.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface ICustomDatumData
    {
        double SemiMajorAxis { set; get; }
        double InverseFlattening { set; get; }
        int DeltaX { set; get; }
        int DeltaY { set; get; }
        int DeltaZ { set; get; }
    }
}
