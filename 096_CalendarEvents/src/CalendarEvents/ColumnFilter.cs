/*
 * Holds one column filter entry: a column name, a table name and an access mode.
 */
namespace CalendarEvents
{
  internal class ColumnFilter
  {
    public string ColumnName;
    public string TableName;
    public ColumnAccess Access;
  }
}
