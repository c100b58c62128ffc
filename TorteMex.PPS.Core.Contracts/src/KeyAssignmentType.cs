namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Types of key assignments
    /// </summary>
    public enum KeyAssignmentType
    {
        /// <summary>
        /// The key is assigned by the user
        /// </summary>
        USER,
        /// <summary>
        /// The key is assigned by the network
        /// </summary>
        NETWORK,
        /// <summary>
        /// The key is not assigned
        /// </summary>
        UNASSIGNED
    };
}
