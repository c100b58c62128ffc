namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// <para>A delegate for the TSKAdded Event</para>
    /// </summary>
    public delegate void TSKAddedEventHandler(TSKsEventArgs e);
}
