/*
 * Mutable holder for a column format: a name, a ColumnFormatter.GF format, the ColumnInfo it
 * applies to and a list of string values, each with its own getter and setter.
 */
namespace QuickBooksAdapter {
    interface IColumnFormat {
        string GetName();
        ColumnFormatter.GF GetFormat();
        ColumnInfo GetColumn();
        JsonFragmentList<string> GetValues();
        void SetName(string name);
        void SetFormat(ColumnFormatter.GF format);
        void SetColumn(ColumnInfo column);
        void SetValues(JsonFragmentList<string> values);
    }
}
