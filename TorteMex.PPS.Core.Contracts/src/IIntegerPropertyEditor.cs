namespace TorteMex.PPS.Core.Contracts
{
    //
    // Controls validation within 4.1's integer property editor.  Is separate as opposed to deriving
    // from IIntegerPropertyViewer because it must 'own' the property value and 4.1's integer viewer
    // must be able to extent the integer property editor in a 3.x build.
    //
    public interface IIntegerPropertyEditor
    {
        /// <summary>
        /// The bounds are read and written separately, so a caller can set a minimum above the
        /// maximum while updating them.
        /// </summary>
        int MinimumValue { get; set; }
        int MaximumValue { get; set; }
    }
}
