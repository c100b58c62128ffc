/*
 * A subnet is an address, a mask and a derived metric. ISubnet2 adds a gateway, and a provider
 * returns an array of subnets.
 */
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISubnet
    {
        IIPAddress Subnet { get; }
        IIPAddress Mask { get; }
        int DerivedMetric { get; }
    }

    public interface ISubnet2 : ISubnet
    {
        IIPAddress Gateway { get; }
    }

    public interface ISubnetProvider
    {
        ISubnet[] Subnets { get; }
    }
}
