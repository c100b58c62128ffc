/*
 * Carries a network-operation failure as one enum reason and turns that reason into user-facing
 * text on demand. The thrower passes a NETWORK_EXCEPTION_REASON to the constructor, which stores
 * it in m_reason. A catcher then calls getReasonEnum to branch on the code, or getReason to get a
 * message, often split over several lines by embedded newlines. No message is passed to the
 * ApplicationException base, so Message does not carry the reason text; getReason is the only
 * source of it.
 */
using System;
using System.Linq;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Holds only the reason code, and all text is derived from it when read, so one instance
    /// returns the same message every time it is asked.
    /// </summary>
    public class NetworkException : ApplicationException
    {
        /// <summary>
        /// Members take implicit integer values from zero in declaration order, so inserting one
        /// mid-list renumbers every member after it; any stored or compared numeric value depends
        /// on this order. The blank lines group add-station failures, net creation failures, and
        /// name or number validation failures.
        /// </summary>
        public enum NETWORK_EXCEPTION_REASON 
        { 
           ADD_STN_NOT_COMPATIBLE,
           ADD_STN_PPP_NOT_ENABLED,
           ADD_STN_TOO_MANY_NETWORKS,
           ADD_STN_ALL_NET_SWITCHED_IN_USE,
           ADD_STN_MAX_SPR_PLAN_SIZE_REACHED,
           ADD_STN_MAX_QL_HOPSETS_REACHED,
           ADD_STN_MAX_CRYPTO_REACHED,
           ADD_STN_NET_NUM_NOT_AVAIL,
           ADD_STN_USER_CANCEL,
           ADD_STN_HETERO_NOT_ENABLED,
           ADD_STN_CUSTOM_TABLE_LOST_COMMS,
           ADD_STN_NO_KEYS_FOR_SENSOR_STN,
           ADD_STN_ALL_RADIO_IDS_IN_USE,
           /// <summary>
           /// ADD_STN_ALREADY_IN_NETWORK has no case in getReason, so an exception built with it
           /// returns null text and only getReasonEnum identifies it.
           /// </summary>
           ADD_STN_ALREADY_IN_NETWORK,  
           ADD_STN_NOT_ARNET_LEADER_CAPABLE,

           NET_OBJECT_CREATE_FAILURE,
           NO_RULES_PRESENT_FOR_RADIOTYPE,
           NO_HETERO_RULES_PRESENT_FOR_NET,
           PRESET_OBJECT_CREATE_FAILURE,
           MAX_NUMBER_NETS_IN_PLAN,
           NETWORK_NAME_IN_USE,

           DUPLICATE_NAME,
           DUPLICATE_NET_NUMBER,
           NAME_BAD_LENGTH,
           NAME_BAD_CHARACTERS,
           NET_NUMBER_NOT_EXPORTABLE,
           NET_NUMBER_NOT_AVAILABLE_FOR_ALL_STATIONS,
           NET_NUMBER_ALREADY_EXPORTED,
           NET_NUMBER_INVALID_FOR_117F_DAMA_PRESET,
           NET_NUMBER_INVALID_FOR_NET_SWAP,
           NET_NUMBER_DUPLICATED_BY_SWAP,
           NET_NUMBER_NOT_VALID_FOR_FIII_STATION_SWAP,
           REQUESTED_STATION_NOT_IN_NETWORK,
           NO_TALON_DATA_FOUND,
           PRESET_PROPERTY_SET_ILLEGAL,
           NAME_RESERVED,
           NET_CREATION_FAILED_MAX_HOPSETS_REACHED,
           NET_FEATURE_NOT_SUPPORTED_BY_MEMBER,
           NET_NAME_CANNOT_START_WITH_NUMBER
        };

        /// <summary>
        /// Protected, so derived exceptions can read or replace the code; within this class it is
        /// set once in the constructor and never changed afterwards.
        /// </summary>
        protected NETWORK_EXCEPTION_REASON m_reason;

        /// <summary>
        /// The reason is the only state kept; the base ApplicationException is built with its
        /// parameterless constructor, so Message and InnerException hold nothing specific to this
        /// reason.
        /// </summary>
        public NetworkException(NETWORK_EXCEPTION_REASON reason)
        {
            m_reason = reason;
        }

        /// <summary>
        /// Maps m_reason to display text through a switch in which each case matches exactly one
        /// value, so the case order need not follow the enum order. Members with no case, and any
        /// integer cast to the enum that is outside its range, fall to default and return null, so
        /// callers should check for null before displaying the result.
        /// </summary>
        public string getReason()
        {
            string reasonStr = null;

            switch (m_reason)
            {
                case NETWORK_EXCEPTION_REASON.ADD_STN_NOT_COMPATIBLE:
                    // The embedded \n sets where the message breaks for display, so this text
                    // appears on two lines and the longer ones below on three.
                    reasonStr = "The selected station cannot be added to\nthis net because of a compatibility issue.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_PPP_NOT_ENABLED:
                    reasonStr = "Cannot add the station to the net because it is not PPP capable.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_TOO_MANY_NETWORKS:
                    reasonStr = "Cannot add the station to the net because it has\nreached its limit for network membership.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_ALL_NET_SWITCHED_IN_USE:
                    reasonStr = "Cannot add the station to the net because\nall available net switches are already in use.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_MAX_SPR_PLAN_SIZE_REACHED:
                    reasonStr = "Cannot add station to the net because\nthe size of the RF7800S plan to be programmed\ninto the radio will exceed the radio capacity.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_MAX_QL_HOPSETS_REACHED:
                    reasonStr = "Cannot add the station to the net because it has\nreached its limit for QuickLook hopset membership.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_MAX_CRYPTO_REACHED:
                    reasonStr = "Cannot add the station to the net because it has\nreached its limit for Crypto enabled network membership.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_NO_KEYS_FOR_SENSOR_STN:
                    reasonStr = "Cannot add the station(s) to the net\nbecause no keys of CITADEL type exist in the plan.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_ALL_RADIO_IDS_IN_USE:
                    reasonStr = "Cannot add the station to net because all unique Radio IDs are already in use.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_NET_NUM_NOT_AVAIL:
                    reasonStr = "Cannot add the station to the net because the net number is already in use.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_USER_CANCEL:
                    reasonStr = "Cancelled by user.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_HETERO_NOT_ENABLED:
                    reasonStr = "Support of heterogeneous nets is not enabled.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_CUSTOM_TABLE_LOST_COMMS:
                    reasonStr = "Custom Frequency Codes are in use.  Adding station will result in lost comms.";
                    break;
                case NETWORK_EXCEPTION_REASON.ADD_STN_NOT_ARNET_LEADER_CAPABLE:
                    reasonStr = "Advanced Repeater net requires a leader and the selected station cannot be a leader.";
                    break;
                // NET_OBJECT_CREATE_FAILURE and PRESET_OBJECT_CREATE_FAILURE produce identical
                // text, so only getReasonEnum can tell which of the two conditions was raised.
                case NETWORK_EXCEPTION_REASON.NET_OBJECT_CREATE_FAILURE:
                    reasonStr = "Internal error, cannot create the requested network.";
                    break;
                case NETWORK_EXCEPTION_REASON.NO_RULES_PRESENT_FOR_RADIOTYPE:
                    reasonStr = "Rules missing for one or more radio types in this net.";
                    break;
                case NETWORK_EXCEPTION_REASON.NO_HETERO_RULES_PRESENT_FOR_NET:
                    reasonStr = "Heterogeneous nets of this type are not supported.";
                    break;
                case NETWORK_EXCEPTION_REASON.PRESET_OBJECT_CREATE_FAILURE:
                    reasonStr = "Internal error, cannot create the requested network.";
                    break;
                case NETWORK_EXCEPTION_REASON.MAX_NUMBER_NETS_IN_PLAN:
                    reasonStr = "Cannot create the network, the maximum networks\nallowed in the plan has been reached.";
                    break;
                case NETWORK_EXCEPTION_REASON.NETWORK_NAME_IN_USE:
                    reasonStr = "Network name is already in use.\nPlease choose a different name.";
                    break;
                // DUPLICATE_NAME gives the same message as NETWORK_NAME_IN_USE, so code that needs
                // to tell the two apart must compare the enum value rather than the text.
                case NETWORK_EXCEPTION_REASON.DUPLICATE_NAME:
                    reasonStr = "Network name is already in use.\nPlease choose a different name.";
                    break;
                case NETWORK_EXCEPTION_REASON.DUPLICATE_NET_NUMBER:
                    reasonStr = "Network number is already in use.\nPlease choose a different net number.";
                    break;
                case NETWORK_EXCEPTION_REASON.NAME_BAD_LENGTH:
                    // The uint literal 13u is turned into text by string concatenation, giving
                    // "Network name is too long. Please shorten the name to less than 13
                    // characters."; the count shown comes only from this literal.
                    reasonStr = "Network name is too long. Please shorten the name to less than " + 13u + " characters.";
                    break;
                case NETWORK_EXCEPTION_REASON.NAME_BAD_CHARACTERS:
                    reasonStr = "Network name contains invalid characters.\nPlease use only Alphanumeric characters.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_NUMBER_NOT_EXPORTABLE:
                    reasonStr = "Network number is not exportable.\nPlease choose a different number.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_NUMBER_NOT_AVAILABLE_FOR_ALL_STATIONS:
                    reasonStr = "Network number is not available for all stations.\nPlease choose a different number.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_NUMBER_ALREADY_EXPORTED:
                    reasonStr = "Network number is already exported.\nPlease choose a different number.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_NUMBER_INVALID_FOR_117F_DAMA_PRESET:
                    reasonStr = "Network number is invalid for 117F DAMA station.\nPlease choose a different network number.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_NUMBER_INVALID_FOR_NET_SWAP:
                    reasonStr = "One of the network numbers is invalid for the network type.\nNetworks cannot be swapped.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_NUMBER_DUPLICATED_BY_SWAP:
                    reasonStr = "Swapping these networks will cause an invalid duplication of network numbers.\nNetworks cannot be swapped.";
                    break;
                case NETWORK_EXCEPTION_REASON.REQUESTED_STATION_NOT_IN_NETWORK:
                    reasonStr = "Internal error, the selected station is not in the current network.";
                    break;
                case NETWORK_EXCEPTION_REASON.PRESET_PROPERTY_SET_ILLEGAL:
                    reasonStr = "attempted to set preset property to an illegal value.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_NUMBER_NOT_VALID_FOR_FIII_STATION_SWAP:
                    reasonStr = "These networks cannot be swapped.\nStation(s) contained in this network do not support the swapped network number";
                    break;
                case NETWORK_EXCEPTION_REASON.NAME_RESERVED:
                    reasonStr = "Net name is a reserved name and is not allowed.\nPlease choose a different name.";
                    break;
                case NETWORK_EXCEPTION_REASON.NO_TALON_DATA_FOUND:
                    // Three constant literals joined with + form one string, and each interior \n
                    // starts a new line, so the message displays as three lines.
                    reasonStr = "Talon Hopping net cannot be created. Please make sure that all\n" +
                                "Talon TSKs are filled, and at least one frequency table is defined.\n" +
                                "Go to the Global Network Config tab to configure those items.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_CREATION_FAILED_MAX_HOPSETS_REACHED:
                    reasonStr = "Failed to create a hopset for the new Quicklook net, no available Hopset IDs.\n" +
                                "Unable to create net.  To create a Quicklook net, first go to the Global Network\n" +
                                "Config tab and remove an unused Hopset from the Quicklook Hopsets.";
                    break;
                case NETWORK_EXCEPTION_REASON.NET_NAME_CANNOT_START_WITH_NUMBER:
                    reasonStr = "Net name for networks containing RF-7800S radios cannot start with a number";
                    break;
                // Reached for enum members that have no case above and for values outside the
                // enum, leaving reasonStr null as the result.
                default:
                    break;
            }

            return reasonStr;
        }

        /// <summary>
        /// Returns the stored code unchanged; prefer it over comparing the text from getReason,
        /// since several reasons share wording and one has none.
        /// </summary>
        public NETWORK_EXCEPTION_REASON getReasonEnum()
        {
            return m_reason;
        }
    }
}
