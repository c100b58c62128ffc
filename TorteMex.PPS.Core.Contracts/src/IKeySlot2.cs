using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Describes a Key Slot, which can be assigned to a waveform or a station.
    // The Key Slot will allow a waveform and or station to be configured with a key
    // without overwritten another waveform or station. KeySlots can also be located
    // in non station configurations like the KDR or KDR Upgrade.
    //
    public interface IKeySlot2 : IKeySlot, IExportableToXml
    {
        // The list of objects currently assigned (bound) to the key slot
        IEnumerable<IKeySlotConsumer> Consumers { get; }

        /// <summary>
        /// Binds a consumer to this slot. Behavior on duplicates is left to the implementation.
        /// </summary>
        void AddConsumer(IKeySlotConsumer consumer);
        
        /// <summary>
        /// Unbinds one consumer. The slot and its key stay in place.
        /// </summary>
        void RemoveConsumer(IKeySlotConsumer consumer);

        /// <summary>
        /// Clears every binding but keeps the key in the slot.
        /// </summary>
        void RemoveAllConsumers();

        /// <summary>
        /// Uses 'new' to hide the read-only base member. Access through IKeySlot still reaches only
        /// the getter.
        /// </summary>
        new KeySlotType KeySlotType { get; set; }
        
        // Indicates whether the user can add/remove the slot
        new bool UserDefined { get; set; }
     
        // Indicates if the key was assigned via the KDR service. Used for receiving data from the server. 
        KeyAssignmentType AssignmentType { get; }
    }

    // Indicates the various sources for key generation.
    public enum KeyAssignmentType : byte
    {
        /// <summary>
        /// Default value meaning no special source. It is a byte, so keep this member order for
        /// serialized data.
        /// </summary>
        None,
        // The key showed up by KDR intervention.
        KDR,
    }
}
