using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Station interface for those stations that own IKeySlots that can be controlled
    // via the KDR Service
    //
    public interface IKeySlotStation2 : IKeySlotStation, IAbstractStation
    {
        /// <summary>
        /// True when the station can take KEK material over the KDR service.
        /// </summary>
        bool IsKEKCapable { get; }
    }
}
