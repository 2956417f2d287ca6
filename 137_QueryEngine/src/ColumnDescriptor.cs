/*
 * Holds one column's name, type and value as three strings.
 */
namespace QueryEngine
{
  internal sealed class ColumnDescriptor
  {
    internal string ColumnName;
    internal string ColumnType;
    internal string ColumnValue;
  }
}
