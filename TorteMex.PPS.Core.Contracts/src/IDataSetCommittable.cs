/*
 * A single AcceptChanges call for committing pending data set changes.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IDataSetCommittable {
        void AcceptChanges();
    }
}
