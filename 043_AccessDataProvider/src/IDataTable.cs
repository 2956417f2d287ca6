/*
 * Describes an index on a table: name, key and uniqueness flags, field list, referenced index for
 * foreign keys, null handling and row enumeration.
 */
namespace AccessDataProvider {
    internal interface IDataTable {
        IResultRow GetTable();
        string GetName();
        bool IsPrimaryKey();
        bool IsUnique();

        ResultList<IFieldInfo> GetFields();

        IDataTable GetReferencedIndex();
        bool IsForeignKey();
        bool IgnoresNulls();
        RowEnumerator CreateEnumerator();
    }
}
