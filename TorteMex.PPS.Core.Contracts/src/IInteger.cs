namespace TorteMex.PPS.Core.Contracts
{
    //
    // Controls display within 4.1's integer viewer.  Unlike property bag usage, this
    // and the IIntegerPropertyEditor must be separate so the editor can return this
    // type without a user cast and so either can be extended without conflict.
    //
    public interface IInteger
    {
        /// <summary>
        /// The value is not checked here. Range checks belong to IIntegerPropertyEditor.
        /// </summary>
        int Value { get; set; }
    }
}
