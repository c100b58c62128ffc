/*
 * Header settings for an IHAIPEStationFeature. ECN, DSCP and DF are write-only int setters, while
 * TTL is a readable property.
 */
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IIPHeaderConfiguration : IConfiguration<IHAIPEStationFeature>
    {
        void SetECNCompatibility(int value);

        void SetDSCP(int value);

        void SetDFFlag(int value);

        int TTL { get; set; }        
    }
}
