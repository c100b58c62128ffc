/*
 * Settable integer bounds and a digit count for validating integer properties.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IIntegerPropertyValidatorAttribute
    {
        int MinimumValue { get; set; }
        int MaximumValue { get; set; }
        int Digits { get; set; }
    }
}
