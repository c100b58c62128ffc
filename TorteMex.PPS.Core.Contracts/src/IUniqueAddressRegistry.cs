/*
 * Communication plan data used as a string-keyed dictionary, with events for addresses added to or
 * removed from it.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IUniqueAddressRegistry : ICommunicationPlanData, IDictionary<string, object>
    {
        event IPAddressEventWithSource AddressAddedToRegistry;
        event IPAddressEvent AddressRemovedFromRegistry;
    }
}
