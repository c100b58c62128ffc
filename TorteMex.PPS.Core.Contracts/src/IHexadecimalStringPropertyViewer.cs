/*
 * Mirrors the hexadecimal string editor's six octet flags and adds ShowPrefix, as
 * IHexadecimalPropertyViewer does for single values.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyViewer;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IHexadecimalStringPropertyViewer
    {
        bool ShowPrefix { get; set; }
        
        bool Octet1Enabled { get; set; }
		bool Octet2Enabled { get; set; }
		bool Octet3Enabled { get; set; }
		bool Octet4Enabled { get; set; }
        bool Octet5Enabled { get; set; }
		bool Octet6Enabled { get; set; }
    }
}
