namespace TorteMex.PPS.Core.Contracts
{
    //
    // IMultiSelectVisibleAttribute is used by property bag
    // with multi-selection and a 0%shared backing property@. Using
    // the attribute, we are able to control actual runtime
    // visibility of the property
    //
    public interface IMultiselectVisibleAttribute
    {
        /// <summary>
        /// Controls the property's runtime visibility when several objects are selected at once.
        /// </summary>
        bool Visible { get; set; }
    }
}
