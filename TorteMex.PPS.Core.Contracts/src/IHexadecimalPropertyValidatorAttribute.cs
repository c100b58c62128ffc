/*
 * Carries integer bounds and a ShowPrefix flag for hexadecimal validation.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IHexadecimalPropertyValidatorAttribute
    {
        int MinimumValue { get; set; }

        int MaximumValue { get; set; }

        bool ShowPrefix { get; set; }
    }
}
