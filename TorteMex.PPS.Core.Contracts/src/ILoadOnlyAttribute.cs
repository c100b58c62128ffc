namespace TorteMex.PPS.Core.Contracts
{
    // Interface for indicating whether a given property should be included in an interchange
    public interface ILoadOnlyAttribute
    {
        // Load only status
        bool LoadOnly { get; set; }
    }
}
