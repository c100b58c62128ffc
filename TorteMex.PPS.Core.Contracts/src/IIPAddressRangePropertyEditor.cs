namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IIPAddressRangePropertyEditor contract.
    /// </summary>
    public interface IIPAddressRangePropertyEditor
    {
        /// <summary>
        /// Octet1_1Enabled
        /// </summary>
        bool Octet1_1Enabled { get; set; }
        /// <summary>
        /// Octet1_2Enabled
        /// </summary>
        bool Octet1_2Enabled { get; set; }
        /// <summary>
        /// Octet1_3Enabled
        /// </summary>
        bool Octet1_3Enabled { get; set; }
        /// <summary>
        /// Octet1_4Enabled
        /// </summary>
        bool Octet1_4Enabled { get; set; }
        /// <summary>
        /// Octet2_1Enabled
        /// </summary>
        bool Octet2_1Enabled { get; set; }
        /// <summary>
        /// Octet2_2Enabled
        /// </summary>
        bool Octet2_2Enabled { get; set; }
        /// <summary>
        /// Octet2_3Enabled
        /// </summary>
        bool Octet2_3Enabled { get; set; }
        /// <summary>
        /// Octet2_4Enabled
        /// </summary>
        bool Octet2_4Enabled { get; set; }
    }
}
