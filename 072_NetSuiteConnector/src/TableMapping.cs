/*
 * Groups a schema, a name, a ColumnMap of columns and a Source value.
 */
namespace NetSuiteConnector
{
  internal class TableMapping
  {
    public string Schema;

    public string Name;

    public ColumnMap Columns;

    public ja Source;
  }
}
