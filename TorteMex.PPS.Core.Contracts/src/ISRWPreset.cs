/*
 * A preset that can be cloned and exported to XML, with an editable description.
 */
using System;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISRWPreset : IPreset, ICloneable, IExportableToXml
    {
        string Description { get; set; }
    }
}
