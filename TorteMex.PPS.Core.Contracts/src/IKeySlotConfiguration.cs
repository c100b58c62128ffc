/*
 * Checks key-slot availability and adds, removes and updates entries, each keyed by consumer, key
 * and effective month and year.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Describes the Key Slot Manager.  It provides the basic interface to
    // manage associations between key slots and consumers
    //
    public interface IKeySlotConfiguration
    {
        /// <summary>
        /// Any use of this member raises an obsolete warning that names IsKeySlotAvailable as the
        /// replacement.
        /// </summary>
        [System.Obsolete("This method is now replaced with IsKeySlotAvailable")]
        bool IsFFKeySlotAvailable(IKeySlotConsumer consumer, ITEK key);

        [System.Obsolete("This method is now replaced with IsKeySlotAvailable")]
        bool IsANW2VoiceKeySlotAvailable(IKeySlotConsumer consumer, ITEK key);

        /// <summary>
        /// Unlike the two obsolete checks, the ANW2 data check also takes the key's effective month
        /// and year.
        /// </summary>
        bool IsANW2DataKeySlotAvailable(IKeySlotConsumer consumer, ITEK key, int EffectiveMonth, int EffectiveYear);

        void AddEntry(IKeySlotConsumer consumer, ITEK key, int EffectiveMonth, int EffectiveYear);

        /// <summary>
        /// Takes no key argument and returns the ITEK of the slot it picks for the consumer.
        /// </summary>
        ITEK AddToAvailableSlot(IKeySlotConsumer consumer);

        void RemoveEntry(IKeySlotConsumer consumer, ITEK key, int EffectiveMonth, int EffectiveYear);

        void UpdateEntry(IKeySlotConsumer consumer, ITEK key, int EffectiveMonth, int EffectiveYear);
    }
}
