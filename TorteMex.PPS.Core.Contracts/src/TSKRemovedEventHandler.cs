namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// <para>A delegate for the TSKRemoved Event</para>
    /// </summary>
    public delegate void TSKRemovedEventHandler(TSKsEventArgs e);
}
