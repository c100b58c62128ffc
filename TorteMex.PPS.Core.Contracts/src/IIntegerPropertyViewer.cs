namespace TorteMex.PPS.Core.Contracts
{
    //
    // Controls display within 4.1's integer property viewer.  Is separate as opposed to deriving
    // from IIntegerPropertyEditor because the viewer must be able to extent the integer property editor
    //
    public interface IIntegerPropertyViewer
    {
        /// <summary>
        /// Number of digits shown by the viewer, kept apart from the editor bounds.
        /// </summary>
        int Digits { get; set; }
    }
}
