/*
 * Forwards column listing and option resolution to one QueryBuilder per provider, so any state
 * ResolveOption leaves in that builder stays with this provider.
 */
namespace Records
{
  internal class OptionsProvider : OptionsProviderBase
  {
    public override ValueList<string> GetColumnNames()
    {
      ValueList<string> columns = queryBuilder.GetSelectColumns();
      return columns;
    }
    public override string ResolveOption(string name, ConnectionContext connectionContext)
    {
      string value = queryBuilder.ResolveSelect(name, connectionContext);
      return value;
    }
    private QueryBuilder queryBuilder = new QueryBuilder();
  }
}
