using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    // Summary:
    //     Describes a Key Slot, which can be assigned to a waveform or a station.
    //     The Key Slot will allow a waveform and or station to be configured with a key
    //     without overwritten another waveform or station. KeySlots can also be located
    //     in non station configurations like the KDR or KDR Upgrade.
    public interface IKeySlot
    {
        //
        // Summary:
        //      The Key that slot currently holds. See Comm Plan Spec 5.3.3.3
        // 
        ITEK Key { get; set; }

        /// <summary>
        /// Name of the compartment the held key belongs to.
        /// </summary>
        string CompartmentName { get; set; }

        // Indicates whether the user can add/remove the slot
        bool UserDefined { get; }

        /// <summary>
        /// Read-only here. IKeySlot2 re-declares it with a setter, so code holding only IKeySlot
        /// cannot change the type.
        /// </summary>
        KeySlotType KeySlotType { get; }
    }

    /// <summary>
    /// Stored as a byte, so serialized values depend on the member order. Do not reorder the
    /// members.
    /// </summary>
    public enum KeySlotType : byte
    {
        // This is a slot intended for key storage
        Key,
        // The slot is intended for a CCI consumer
        CCI
    }
}
