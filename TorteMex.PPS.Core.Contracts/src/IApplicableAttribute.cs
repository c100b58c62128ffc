namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Consists of methods and properties all applicable attribute types should implement.
    /// </summary>
    public interface IApplicableAttribute
    {
        /// <summary>
        /// Gets or sets whether or not the attribute is applicable.
        /// </summary>
        bool Applicable { get; set; }
    }
}
