using System.Xml.Serialization;
using System.Windows.Forms;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Types of keyslots
    /// </summary>
    public enum KeySlotType
    {
        /// <summary>
        /// A type of keyslot for the ANW2 waveform data
        /// </summary>
        ANW2_DATA,
        /// <summary>
        /// A type of keyslot for the ANW2 waveform voice
        /// </summary>
        ANW2_VOICE,
        /// <summary>
        /// A type of keyslot for fixed frequency devices
        /// </summary>
        FIXED_FREQUENCY,
        /// <summary>
        /// A type of keyslot for the Quicklook waveform
        /// </summary>
        QUICKLOOK,
        /// <summary>
        /// A type of keyslot for the TALON waveform
        /// </summary>
        TALON,
        /// <summary>
        /// A type of keyslot for the HaveQuick waveform
        /// </summary>
        HAVEQUICK,
        /// <summary>
        /// A type of keyslot for the secure time codes
        /// </summary>
        STC
    };
}
