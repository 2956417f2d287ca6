/*
 * Reads members from a source given to SetSource, names columns, tests flags and converts values
 * by an int type code.
 */
namespace AccessDataProvider {
    internal interface IMemberReader {
        void SetSource(string source);
        MemberEntry[] GetMembers();

        string GetName(ColumnInfo column);
        bool HasFlag(ColumnInfo column, int flag);

        object ReadValue(object value, ColumnInfo column, int type);
    }
}
