namespace TorteMex.PPS.Core.Contracts {
    /// <summary>
    /// Represents the ValidatorAttribute that has a corresponding DecimalPropertyValidator
    /// </summary>
    public interface IDecimalPropertyValidatorAttribute {
        /// <summary>
        /// The minimum value allowed
        /// </summary>
        double MinimumValue { get; set; }
        /// <summary>
        /// The maximum value allowed
        /// </summary>
        double MaximumValue { get; set; }
        /// <summary>
        /// Precision to use for evaluating the value 
        /// </summary>
        int Precision { get; set; }
    }
}
