namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This interface describes an object that handles management of protocol address assignment and reservation
    /// among CWR components.  This object is automatically created in a CWR plan and when components need to 
    /// retrieve an address from this pool, they will do so through the provided interface for this object.
    /// </summary>
    public interface IProtocolAddressDataManager2  : IProtocolAddressDataManager, ICommunicationPlanData2
    {
        /// <summary>
        /// Gives a consumer an address that was set before, on top of the normal assignment. This
        /// is separate from SetProtocol.
        /// </summary>
        void InitializeLegacyAddress(IProtocolAddressConsumer consumer, int address);
    }
}
