using System;

namespace TorteMex.PPS.Core.Contracts
{
    public enum DisplayMode
    {
        Normal,
        Default = Normal,
        Detailed,
        All,
        TableRows,
        NotEditable,
        Test,
        GenericRF7850,
        None,
        Skip,
        invisible
    }
}
