using System;
using System.Diagnostics.CodeAnalysis;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// A preset can be cloned and exported to XML, and it records the list that owns it through
    /// ParentList.
    /// </summary>
    public interface IPreset : ICloneable, IExportableToXml
    {
        /// <summary>
        /// The name of the preset
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Reports whether this preset is read-only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// When implemented, gets or sets the <see cref="IListOfPresets"/> that owns this preset.
        /// </summary>
        IListOfPresets ParentList { get; set; }
    }
}
