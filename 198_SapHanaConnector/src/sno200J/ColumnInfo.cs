/*
 * Holds one column's description as public fields, which ColumnMetadataPart.ls fills; nullable
 * starts true and only that parse clears it.
 */
namespace sno200J
{
    internal sealed class ColumnInfo
    {
        public string columnName;

        public string displayName;

        public int dataType;

        public int length;

        public int fraction;

        public string schemaName;

        public string tableName;

        public int mode;

        public bool nullable = true;
    }
}
