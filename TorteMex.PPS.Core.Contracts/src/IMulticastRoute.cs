using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    //
    // Describes a single entry within the mulitcast route table. (Type 1 and Type 3 multicast route
    // interfaces provided)
    //
    public interface IMulticastRoute
    {
        //
        // Obligatory member since its required for the IP station (hardcoded with Enable) code to work.
        // Address range checking if provided since IP name (3638).
        //
        IIPAddress MulticastIP { get; set; }
    }
}
