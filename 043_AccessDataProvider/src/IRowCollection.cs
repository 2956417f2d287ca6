/*
 * Walks a table's rows as a cursor. It can move to either end, step or skip, test for before-first
 * and after-last, and find rows by one column value or a name-value set from either direction. It
 * also reads current, next or previous records, optionally only chosen columns, gets and sets
 * single values, and carries a filter, index set, error handler and change set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace AccessDataProvider {
    internal interface IRowCollection : IEnumerable<IDataRecord>, IEnumerable {
        IRowSource GetSource();
        IResultRow GetTable();
        ErrorHandler GetErrorHandler();
        void SetErrorHandler(ErrorHandler handler);
        IRowFilter GetFilter();
        void SetFilter(IRowFilter filter);
        IIndexSet GetIndexSet();
        void SetIndexSet(IIndexSet indexSet);
        /// <summary>
        /// MoveFirst and MoveLast return void, while MoveNext and MovePrevious return bool, so a
        /// loop can stop when a step returns false.
        /// </summary>
        void MoveFirst();
        void MoveLast();
        void Reset();
        bool IsBeforeFirst();
        bool IsAfterLast();
        bool IsEmpty();
        RowCursor<IDataRecord> GetCursor();
        RowChangeSet GetChanges();
        void Refresh();
        object[] GetValues(params object[] values);

        /// <summary>
        /// ReadInto takes and returns the caller's own dictionary type T.
        /// </summary>
        T ReadInto<T>(T row) where T : IDictionary<string, object>;

        IDataRecord GetCurrent();

        IDataRecord GetCurrentColumns(ICollection<string> columns);

        IDataRecord GetNext();

        IDataRecord GetNextColumns(ICollection<string> columns);

        bool MoveNext();

        bool MovePrevious();
        bool MoveTo(IRowReference reference);
        /// <summary>
        /// FindFirst, FindNext and FindLast take one column and value; the Match forms take a
        /// name-to-value dictionary.
        /// </summary>
        bool FindFirst(IDataColumn column, object value);
        bool FindNext(IDataColumn column, object value);
        bool FindFirstMatch(IDictionary<string, object> values);
        bool FindNextMatch(IDictionary<string, object> values);
        bool FindLast(IDataColumn column, object value);
        bool FindLastMatch(IDictionary<string, object> values);
        /// <summary>
        /// Skip and SkipBack return an int that callers can compare with the requested count.
        /// </summary>
        int Skip(int count);
        int SkipBack(int count);

        IDataRecord GetPrevious();

        IDataRecord GetPreviousColumns(ICollection<string> columns);
        object GetValue(IDataColumn column);
        void SetValue(IDataColumn column, object value);
    }
}
