/*
 * Holds one parsed select-list rule: column name, form or table, and match kind.
 */
namespace NetSuiteConnector
{
  internal class SelectColumn
  {
    public string Name;

    public string Table;

    public ColumnKind Kind;
  }
}
