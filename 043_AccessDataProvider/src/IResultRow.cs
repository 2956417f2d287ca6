/*
 * Represents a table as an enumerable of records, with its name, state flags, database, error
 * handler and constraint switch. It looks up columns and indexes, turns dictionary rows into value
 * arrays, inserts single or batched rows as arrays or dictionaries, copies and deletes rows, and
 * exposes cursors, enumerators and the row store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace AccessDataProvider {
    internal interface IResultRow : IEnumerable<IDataRecord>, IEnumerable {
        string Name();
        bool IsTemporary();
        bool IsFrozen();
        bool IsSystemTable();
        int ColumnCount();
        IDataSet GetDatabase();
        ErrorHandler GetErrorHandler();
        void SetErrorHandler(ErrorHandler handler);
        bool GetConstraintsEnabled();
        /// <summary>
        /// SetConstraintsEnabled takes bool? while the getter returns bool, so a null must resolve
        /// to a concrete setting.
        /// </summary>
        void SetConstraintsEnabled(bool? enabled);

        ResultList<IDataColumn> GetColumnList();

        /// <summary>
        /// FindColumn's throwIfMissing chooses whether an absent column raises; GetColumn takes the
        /// name alone.
        /// </summary>
        IDataColumn FindColumn(string name, bool throwIfMissing);

        IDataColumn GetColumn(string name);

        IParameterList GetCachedPosition();

        ResultList<Index> GetIndexes();

        IDataTable GetIndexByName(string name);

        IDataTable GetPrimaryKeyIndex();

        IDataTable GetForeignKeyIndex(
            IResultRow otherTable
        );

        object[] ToValueArray(
            IDictionary<string, object> row
        );

        object[] ToValueArrayWithSentinel(
            IDictionary<string, object> row
        );

        int GetRowCount();

        /// <summary>
        /// InsertValues uses params, so a row can be passed as separate arguments, for example
        /// InsertValues(1, "a").
        /// </summary>
        object[] InsertValues(
            params object[] values
        );

        /// <summary>
        /// InsertDictionary returns the same TDictionary type it receives, so a caller passing a
        /// Dictionary&lt;string, object&gt; gets that type back without a cast.
        /// </summary>
        TDictionary InsertDictionary<TDictionary>(
            TDictionary row
        ) where TDictionary : IDictionary<string, object>;

        ResultList<object[]> InsertRows(
            ResultList<object[]> rows
        );

        /// <summary>
        /// The batched inserts take and return ResultList collections of the same element type.
        /// </summary>
        ResultList<TDictionary> InsertDictionaries<TDictionary>(
            ResultList<TDictionary> rows
        ) where TDictionary : IDictionary<string, object>;

        IDataRecord ReadRowCopy(IDataRecord record);
        IDataRecord DeleteRow(IDataRecord record);
        RowCursor<IDataRecord> GetCursor();
        void FlushRowStore();
        IDataRecord GetLastRow();
        IRowCollection GetRowStore();
        RowEnumerator CreateRowEnumerator();
    }
}
