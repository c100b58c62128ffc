namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes Advanced Telephony properties
    /// </summary>
    public interface IAdvancedTelephonyStationFeature
    {
         /// <summary>
         /// This is a plain read-write flag; nothing here validates it.
         /// </summary>
         bool InvertFrequencies { get; set; }
    }
}
