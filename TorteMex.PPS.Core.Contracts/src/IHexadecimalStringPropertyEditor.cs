/*
 * Declares per-octet enable flags for a hexadecimal string editor.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.CPA.Contracts.Properties;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyValidator;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyViewer;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyEditor;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IHexadecimalStringPropertyEditor
    {
        /// <summary>
        /// These are six independent flags, one per octet. IIPAddressPropertyEditor uses the same
        /// pattern with four octets.
        /// </summary>
        bool Octet1Enabled { get; set; }
		bool Octet2Enabled { get; set; }
		bool Octet3Enabled { get; set; }
		bool Octet4Enabled { get; set; }
        bool Octet5Enabled { get; set; }
		bool Octet6Enabled { get; set; }
    }
}
