namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for a sad table that support comsec and crytographic selections
    /// </summary>
    public interface ISADTableSupportCOMSEC
    {
        /// <summary>
        /// This method should generate network level entries so KeySlotConsumers can consume keys when
        /// identifiers are not available.
        /// </summary>
        void GenerateEntriesSoKeysCanBeConsumed();
    }
}
