/*
 * Carries a station-operation failure as a STATION_EXCEPTION_REASON stored at construction,
 * exposed as the code by getReason and as display text by getReasonStr. The names run opposite to
 * NetworkException, where getReason returns the text and getReasonEnum the code.
 */
using System;

namespace TorteMex.PPS.Utility
{
    public class StationException : ApplicationException
    {
        /// <summary>
        /// Values count from zero in declaration order; the three COMBAT_ID members have no case in
        /// getReasonStr, so it returns null for them.
        /// </summary>
        public enum STATION_EXCEPTION_REASON 
        { 
            STATION_NOT_CREATED, 
            STATION_OBJECT_CREATE_FAILURE, 
            MAX_NUMBER_STATIONS_IN_PLAN, 
            DUPLICATE_NAME,
            NAME_BAD_LENGTH, 
            NAME_BAD_CHARACTERS,
            HPW_ADDRESS_USED,
            HPW_RANGE,
            MAX_IP_ADRESS_USED,
            COMBAT_ID_RANGE,
            COMBAT_ID_USED,
            COMBAT_ID_DISABLED,
            RESERVED_NAME
        };
        
        protected STATION_EXCEPTION_REASON m_reason;

        /// <summary>
        /// Stores the reason only; the ApplicationException base gets no message, so Message does
        /// not carry this text.
        /// </summary>
        public StationException(STATION_EXCEPTION_REASON reason)
        {
            m_reason = reason;
        }

        public STATION_EXCEPTION_REASON getReason()
        {
            return m_reason;
        }

        /// <summary>
        /// Looks up text with a switch on m_reason; STATION_NOT_CREATED and
        /// STATION_OBJECT_CREATE_FAILURE share one message, and unmatched values fall to default
        /// and return null.
        /// </summary>
        public string getReasonStr()
        {
            string reasonStr = null;

            switch (m_reason)
            {
                case STATION_EXCEPTION_REASON.STATION_NOT_CREATED:             reasonStr = "Internal Error, adding the station to the plan."; break;
                case STATION_EXCEPTION_REASON.STATION_OBJECT_CREATE_FAILURE:   reasonStr = "Internal Error, adding the station to the plan."; break;
                case STATION_EXCEPTION_REASON.MAX_NUMBER_STATIONS_IN_PLAN:     reasonStr = "The maximum number of stations has been reached.\nThe station will not be added."; break;
                case STATION_EXCEPTION_REASON.DUPLICATE_NAME:                  reasonStr = "The station name is already in use.\nPlease choose a different name."; break;
                // The limit of 20 in this text is a fixed literal, not read from any constant.
                case STATION_EXCEPTION_REASON.NAME_BAD_LENGTH:                 reasonStr = "The station name is longer than the maximum.\nPlease shorten the name to less than 20 characters."; break;
                case STATION_EXCEPTION_REASON.NAME_BAD_CHARACTERS:             reasonStr = "The station name contains invalid characters.\nPlease limit the characters to Alphanumeric characters."; break;
                case STATION_EXCEPTION_REASON.HPW_ADDRESS_USED:                reasonStr = "The HPW adddress is already in use.\nPlease use a different HPW address."; break;
                case STATION_EXCEPTION_REASON.HPW_RANGE:                       reasonStr = "Choosen HPW adddress is out of range.";  break;
                case STATION_EXCEPTION_REASON.MAX_IP_ADRESS_USED:              reasonStr = "The maximum number of IP addresses are used.\nThe station will not be added."; break;
                case STATION_EXCEPTION_REASON.RESERVED_NAME:                   reasonStr = "Station name is reserved.\nPlease choose a different name"; break;
                default: break;
            }        

            return reasonStr;
        }
    }
}
