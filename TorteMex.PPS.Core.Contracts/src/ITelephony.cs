using System.Collections.Generic;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for Telephony Providers
    /// </summary>
    public interface ITelephony
    {
        /// <summary>
        /// Set the valid gateway types. As telephony gateways are registered to this interface
        /// they will be validated based on the types set via this method.
        /// </summary>
        /// <param name="list"></param>
        void SetValidGatewayTypes(params string[] list);

        /// <summary>
        /// Build the station list for all stations of the allowed gateway types.
        /// ie. set via SetValidGatewayTypes. Called by consumers of telephony interface.
        /// </summary>
        void BuildStationList();

        /// <summary>
        /// Store the selected telephony provider.
        /// </summary>
        void SaveGatewayStation();

        /// <summary>
        /// Mark this network as a telephony network
        /// </summary>
        /// <param name="inUse">flag to set/clear</param>
        void SetTelephonyInUse(bool inUse);

        /// <summary>
        /// Method called by telephony name visitor when the name changes.
        /// </summary>
        void HandlePhoneNumberChanged();

        /// <summary>
        /// Test to see if the supplied phone number exists.
        /// </summary>
        /// <param name="proposedPhoneNumber"></param>
        bool DoesNumberExist(string proposedPhoneNumber);
    }

    /// <summary>
    /// Adds the gateway candidate list, the in-use flag and the network phone extension.
    /// </summary>
    public interface ITelephony2 : ITelephony
    {
        List<IStation> TelephonyGatewayCandidates { get; }

        bool TelephonyInUse { get; }

        int NetworkPhoneExtension { get; }

        /// <summary>
        /// Fills the gateway candidate list from the given network.
        /// </summary>
        void SetTelephonyGatewayCandidateList(INetwork network);
    }

}
