/*
 * Names the table and the station involved when a table maximum is exceeded.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ITableMaxExceededException
    {
        string TableName { get; }
        IStation Station { get; }
    }
}
