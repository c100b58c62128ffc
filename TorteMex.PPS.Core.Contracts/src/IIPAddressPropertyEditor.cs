/*
 * Declares enable flags for editing an IP address, one per octet.
 */
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.CPA.Contracts.Properties;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyValidator;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyViewer;
using TorteMex.PPS.CPA.Contracts.Properties.PropertyEditor;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IIPAddressPropertyEditor contract.
    /// </summary>
    public interface IIPAddressPropertyEditor
    {
        /// <summary>
        /// These four flags parallel IIPAddress's First through Fourth byte properties, and each
        /// can be set independently.
        /// </summary>
        bool Octet1Enabled { get; set; }
        bool Octet2Enabled { get; set; }
        bool Octet3Enabled { get; set; }
        bool Octet4Enabled { get; set; }
    }
}
