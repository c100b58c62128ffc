using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Describes an interface for RF-6010 stations
    /// </summary>
    public interface IRF6010Station : ISIPServer, ILinkable
    {
        /// <summary>
        /// Phone Extension 1
        /// </summary>
        int StationPhoneExtensionOne { get; set; }

        /// <summary>
        /// Phone Extension 2
        /// </summary>
        int StationPhoneExtensionTwo { get; set; }

        /// <summary>
        /// Phone Extension 3
        /// </summary>
        int StationPhoneExtensionThree { get; set; }

        /// <summary>
        /// Phone Extension 4
        /// </summary>
        int StationPhoneExtensionFour { get; set; }

        /// <summary>
        /// Phone Prefix
        /// </summary>
        int StationPhonePrefix { get; set; }
    }
}
