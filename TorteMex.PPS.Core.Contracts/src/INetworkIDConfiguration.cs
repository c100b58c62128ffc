namespace TorteMex.PPS.Core.Contracts
{
    // Network configuration to provide Network ID as string type
    public interface INetworkIDConfiguration
    {
        /// <summary>
        /// The Network ID as a string. Callers must parse it if they need a number.
        /// </summary>
        string NetworkID { get; }                   // Gets Network ID as string type
    }
}
