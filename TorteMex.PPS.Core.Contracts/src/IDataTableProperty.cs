/*
 * A cloneable, disposable property backed by a DataTable. It holds all rows, a valid subset and
 * one selected row, and reads column values from the selection. Valid rows can be cleared, filled
 * with all rows or added by column value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IDataTableProperty : ICloneable, IDisposable
    {
        DataRow Selection { get; set; }

        IEnumerable<DataRow> Valid { get; set; }

        int ValidCount { get; }

        IEnumerable<DataRow> AllValues { get; }

        bool AllowEmptySelection { get; set; }

        DataTable Data { get; }

        IConfiguration Owner { get; }

        void SetPropertyGridRefresh(Action<object> propGridRefreshMethod, object hint);

        void ClearValid();

        void AddAllToValid();

        void AddToValid(string column, string value);

        void SyncSelectionToValid();

        object ValueFromSelected(string column);

        string StringValueFromSelected(string column);

        /// <summary>
        /// Returns int?, so callers must handle null.
        /// </summary>
        int? IntValueFromSelected(string column);
    }
}
