using System;
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Exposes the common infrastructure elements needed by the TSC ICD-2139.
    /// </summary>
    public interface IAccessTableData
    {
        /// <summary>
        /// Gets or sets the list of access table entries.
        /// </summary>
        List<IAccessTableEntry> AccessTableEntries { get; set; }

        /// <summary>
        /// Event to tell consumers if the data model changed
        /// </summary>
        event EventHandler StateChanged;
    }
}
