// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;
using System.Xml;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IProgrammable
    {
        void Program(IEnumerable<IProgrammable> assets, XmlDocument planData, IProgrammingStatus statusRecipient);
        void Abort();
    }
}
