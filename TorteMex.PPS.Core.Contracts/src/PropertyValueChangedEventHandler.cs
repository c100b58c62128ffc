namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Event delegate that is raised when the value of an IProperty properly changed it's value.
    /// </summary>
    /// <param name="sender">IProperty that raised the event.</param>
    /// <param name="e">Event arguments used to indicate it's new value.</param>
    public delegate void PropertyValueChangedEventHandler(
        object sender, PropertyValueChangedEventArgs e);
}
