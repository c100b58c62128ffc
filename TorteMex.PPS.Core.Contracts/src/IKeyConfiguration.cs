/*
 * Key settings in a communication plan: the current key with its effective month and year,
 * exportable to XML and serializable.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Runtime.Serialization;

namespace TorteMex.PPS.Core.Contracts
{
    public interface  IKeyConfiguration : ICommunicationPlanData, IExportableToXml, ISerializable
    {
        int EffectiveMonth { get; set; }

        int EffectiveYear { get; set; }

        ITEK CurrentKey { get; set; }

        IPlatformServiceResolver PlatformServices { get; }

    }

}
