using System;
using System.Xml;

namespace TorteMex.SUS.Interfaces.Status
{
    /// <summary>
    /// Extends the radio interface, to send and retrieve status
    /// information, and download keylines and firmwware upgrades
    /// to the radio (using the SUS Command and control protocol, not
    /// the PDD)
    /// </summary>
    public interface ISPRStatusRadio
    {
        /// <summary>
        /// Raised when the radio sends an update, needs to remap
        /// to RadioStatusEventArgs
        /// </summary>
        event EventHandler<RadioStatusEventArgs> RadioStatusUpdate;
        /// <summary>
        /// The Role ID is assigned a fixed length of 15 hex digits. 
        /// However, the preceding character must to indicate the kind 
        /// of data that is in the file. The first character in the 
        /// Role field is
        /// <para>$ = SOF, 50 = JMSML, 51 = PROTOCOL, 
        /// 52 = MIDS-RU, 53 = SINGAPRRB, 
        /// 54 = USERDEFINED, and 55 = MIDS-CU</para>
        /// There is not a set value for the rest of the Role ID. The only 
        /// restriction mentioned is that the 23rd byte can never be 3F.
        /// </summary>
        string RoleID { get; }
        /// <summary>
        /// The SA echelon is the lowest chain of command echelon used to 
        /// identify an entity within an interoperable network.  The format 
        /// of this field is a string as defined in ASCII. The SA Echelon id 
        /// is stated in the SA Request Message and the EchelonID of the SA 
        /// Response has to match the SA Request echelon.
        /// </summary>
        string EchelonID { get; }
        /// <summary>
        /// Requests status from the radio, 
        /// Returns Null if the request was asynchrous
        /// </summary>
        /// <returns>StatusResponse node in an XmlDocument</returns>
        XmlNode Status(StatusRequestType reqType);
        /// <summary>
        /// Defines if the radio uses an asynchrous status response mechanism
        /// This is optional, default should be synchronous 
        /// </summary>
        /// <param name="on">Synchronous is false</param>
  
        void AsyncStatus(bool on);    
    }
}
