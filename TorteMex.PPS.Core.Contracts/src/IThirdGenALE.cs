/*
 * Exposes the third generation ALE subnet that contains this object.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IThirdGenALE
    {
        IThirdGenALESubnet ContainingSubnet { get; }
    }
}
