/*
 * Returns a transform string for a given integer radio id.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITransformable
    {
        string GetTransform(int radioId);
    }
}
