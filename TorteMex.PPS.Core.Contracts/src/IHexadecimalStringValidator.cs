/*
 * Holds validation settings for hexadecimal strings: a Delinator string, an AllowCharacters array,
 * and six per-octet enable flags.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IHexadecimalStringValidator
    {
        string Delinator { get; set; }
        
        string[] AllowCharacters { get; set; }

        bool Octet1Enabled { get; set; }
		bool Octet2Enabled { get; set; }
		bool Octet3Enabled { get; set; }
		bool Octet4Enabled { get; set; }
        bool Octet5Enabled { get; set; }
        bool Octet6Enabled { get; set; }
    }
}
