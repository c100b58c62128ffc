/*
 * Settable rules for editing a string: allowed characters, casing, a length range, culture
 * awareness, and whether letters, digits and spaces are allowed.
 */
using System.Windows.Forms;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IStringPropertyEditor
    {
        bool AllowAllCharacters { get; set; }
        string AllowedCharacters { get; set; }
        CharacterCasing Casing { get; set; }
        int MinimumLength { get; set; }
        int MaximumLength { get; set; }
        bool CultureAware { get; set; }
        bool AllowLetters { get; set; }
        bool AllowDigits { get; set; }
        bool AllowSpaces { get; set; }
    }
}
