using System;

namespace TorteMex.SUS.Interfaces.SA
{
    /// <summary>
    /// Radio Object which defines methods for sending and recieving SA data
    /// </summary>
    public interface ISPRSARadio
    {

        /// <summary>
        /// Raised when a Snack, Sack, or SADataBlock occurs
        /// </summary>
        /// <remarks>
        /// HARD CODED TO PASS IN THE RadioSAEventArgs type</remarks>
        event EventHandler<RadioSAEventArgs> RadioSAUpdate;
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
        /// Sends a SAck (SAData) request, when the radio is ready...
        /// </summary>
        void RequestSAData();
        /// <summary>
        /// Sends SA data
        /// </summary>
        /// <param name="saData"></param>
        void SendSA(byte[] saData);
        /// <summary>
        /// Needs to be called when the beacon is changed so that
        /// the echelon ids can be properly encoded in the radio
        /// </summary>
        void BeaconChanged();
   
    }
}
