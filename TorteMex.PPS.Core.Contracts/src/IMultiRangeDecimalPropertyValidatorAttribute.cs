/*
 * Decimal validation settings: an untyped parameter list, a precision and a required multiple.
 */
namespace TorteMex.PPS.Core.Contracts
{
    public interface IMultiRangeDecimalPropertyValidatorAttribute
    {
        object[] ParamList { get; set; }
        int Precision { get; set; }
        double MultipleOf { get; set; }
    }
}
