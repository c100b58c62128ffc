using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface defining behaviors of a repeater station
    /// </summary>
    public interface IRepeaterStation2 : IRepeaterStation
    {
        /// <summary>
        /// Make or Un-make the BlackRepeaterOption
        /// </summary>
        /// <param name="enable">True if black repeater option is enabled or false it black repeater option is disabled.</param>
        void MakeBlackRepeaterOptionConfigurable(bool enable);

        /// <summary>
        /// Enables 2 channel black repreater
        /// </summary>
        void EnableAsBlackRepeater();
    }
}
