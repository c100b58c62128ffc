namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// <para>A delegate for the TSKModified Event</para>
    /// </summary>
    public delegate void TSKModifiedEventHandler(TSKModifiedEventArgs e);
}
