/*
 * List of base contacts; marked Obsolete, so any use draws a compiler warning.
 */
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts {
    [Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]
    public interface IContactList {
        IEnumerable<IBaseContact> BaseContacts { get; }
    }
}
