/*
 * Base for rewriters that stamp a group key onto each request before wrapping it in a
 * ResolvedTarget. The key stays null unless a subclass calls SetGroupKey, and even that null is
 * written onto the request.
 */
using QueryEngine;

namespace QueryEngine
{
  internal abstract class GroupingRewriter : ResolverFactory
  {
    private QueryField groupKey = (QueryField) null;

    protected GroupingRewriter(ConnectionHandle connection, Lookup lookup)
      : base(connection, lookup)
    {
    }

    protected void SetGroupKey(QueryField field) => this.groupKey = field;

    protected override ResolvedTarget CreateTarget(ExecModelBase model, ExecRequest request, bool enabled)
    {
      request.SetGroupKey(this.groupKey);
      return new ResolvedTarget(model, request, enabled);
    }
  }
}
