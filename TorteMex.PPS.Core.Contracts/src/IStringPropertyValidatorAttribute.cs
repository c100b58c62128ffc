/*
 * Holds the same string rules as IStringPropertyEditor, but all read-only, for use as an attribute
 * contract.
 */
using System.Windows.Forms;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IStringPropertyValidatorAttribute
    {
        bool AllowAllCharacters { get; }
        string AllowedCharacters { get; }
        /// <summary>
        /// Casing uses the WinForms CharacterCasing enum.
        /// </summary>
        CharacterCasing Casing { get; }
        int MinimumLength { get; }
        int MaximumLength { get; }
        bool CultureAware { get; }
        bool AllowLetters { get; }
        bool AllowDigits { get; }
        bool AllowSpaces { get; }
    }
}
