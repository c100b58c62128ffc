/*
 * A settable list of user table entries with a plain StateChanged event.
 */
using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IUserTableData
    {
        List<IUserTableEntry> UserTableEntries { get; set; }
        event EventHandler StateChanged;
    }
}
