/*
 * Registers names, lists Fzn mappings, names a column, and converts values for a column to a
 * target type code. CanConvert tests the same column and type pair that Convert takes.
 */
using System;

namespace QuickBooksAdapter {
    interface IFieldMapper {
        void Register(string name);
        Fzn[] Mappings();
        string GetName(ColumnInfo column);
        bool CanConvert(ColumnInfo column, int type);
        object Convert(object value, ColumnInfo column, int type);
    }
}
