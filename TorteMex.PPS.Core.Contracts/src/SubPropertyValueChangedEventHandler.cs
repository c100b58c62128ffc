namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// <para>Event delegate that is raised when the value of an IProperty or an ISubProperty within an IProperty
    /// properly changed its value.</para>
    /// <para>Custom list providers can make use of this event that is generated only when a sub-property within an
    /// IProperty returns new data, whereas IPropertyValueChangedEventHandler is generated only when the IProperty's
    /// value changes (not the subproperty values).</para>
    /// </summary>
    /// <param name="sender">IProperty that raised the event.</param>
    /// <param name="e">Event arguments used to indicate it's new value.</param>
    /// <seealso cref="TorteMex.PPS.Core.Contracts.PropertyValueChangedEventHandler"/>
    public delegate void SubPropertyValueChangedEventHandler(
        object sender, SubPropertyValueChangedEventArgs e);
}
