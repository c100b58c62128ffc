/*
 * Viewer counterpart with the same four per-octet enable flags as IIPAddressPropertyEditor, and no
 * bounds.
 */
namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IIPAddressPropertyViewer contract.
    /// </summary>
    public interface IIPAddressPropertyViewer
    {
        bool Octet1Enabled { get; set; }
        bool Octet2Enabled { get; set; }
        bool Octet3Enabled { get; set; }
        bool Octet4Enabled { get; set; }
    }
}
