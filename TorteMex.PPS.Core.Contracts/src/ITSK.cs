/*
 * A named string value that can be compared and exported to XML.
 */
using System;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITSK : IExportableToXml, IComparable
    {
        String Name { get; set; }
        String Value { get; set; }
    };
}
