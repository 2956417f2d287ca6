/*
 * Answers column-name and name-resolution requests by handing each call straight to a private
 * query builder created with the provider, and returns its result unchanged.
 */
namespace App.Session {

  internal class ForwardingOperationProvider : IRequestProcessor {

    public override ItemList<string> GetColumnNames() {
      ItemList<string> names = queryBuilder.GetQueryItemNames();
      return names;
    }

    public override string ResolveName(string name, QueryContext context) {
      string resolved = queryBuilder.ResolveQueryItem(name, context);
      return resolved;
    }

    private SageQueryBuilder queryBuilder = new SageQueryBuilder();

    public ForwardingOperationProvider() {
    }
  }

}
