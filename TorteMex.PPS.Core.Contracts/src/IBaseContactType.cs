using System;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE
    /// </summary>
    [System.Obsolete("This interface is only used to open legacy 4.0 and 4.1 CWR plans - otherwise DO NOT USE")]
    public interface IBaseContactType
    {
        /// <summary>
        /// Gets contact type name
        /// </summary>
        string ContactTypeName { get;}

        /// <summary>
        /// Gets contact type
        /// </summary>
        Type Type { get;}
    }
}
