/*
 * Implements Executor by forwarding ListNames to GetFilterKeys and ResolveValue to
 * BuildWhereClause on one GoogleSearchFilter held per instance.
 */
namespace CalendarEvents {
    internal class DelegatingValueSource: Executor {
  private GoogleSearchFilter filter = new GoogleSearchFilter();

  public override ItemList<string> ListNames() {
    ItemList<string> names = filter.GetFilterKeys();
    return names;
  }
  public override string ResolveValue(string name, LookupContext context) {
    string value = filter.BuildWhereClause(name, context);
    return value;
  }
}
}
