/*
 * Result state with reset, completion, message, rows, errors, columns and an exception.
 */
using System;

namespace DataProviderSettings {
    internal interface IResultState {
        void Reset();
        bool IsComplete();
        string GetMessage();
        RowList<IValueTree> GetRows();
        RowList<IValueTree> GetErrors();
        ColumnSet GetColumns();
        Exception GetException();
    }
}
