namespace TorteMex.PPS.Core.Contracts
{
    //
    // Higher level definition than IMulticastRoute (this interface) 'includes' notes as a member.
    // This is provided since the rest of the IP station configuration already uses this property
    //
    public interface IMulticastRoute2 : IMulticastRoute
    {
        /// <summary>
        /// Free-text notes, matching the Notes property used elsewhere in the IP station.
        /// </summary>
        string Notes { get; set; }
    }
}
