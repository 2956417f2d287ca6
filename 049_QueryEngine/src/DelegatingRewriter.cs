/*
 * Rewriter whose rewritten source and enabled flag both come from the supplied strategy. The
 * connection passed to Rewrite is not consulted, and CreateTarget swaps the caller's enabled value
 * for the strategy's before the grouping base builds the target.
 */
using QueryEngine;

namespace QueryEngine
{
  internal sealed class DelegatingRewriter : GroupingRewriter
  {
    private ResolverStrategy strategy;

    public DelegatingRewriter(ResolverStrategy strategy, ConnectionHandle connection, Lookup lookup)
      : base(connection, lookup)
    {
      this.strategy = strategy;
    }

    protected override ColumnSource Rewrite(ConnectionHandle connection)
    {
      ColumnSource source = this.strategy.GetSource();
      return source;
    }

    protected override ResolvedTarget CreateTarget(ExecModelBase model, ExecRequest request, bool enabled) => base.CreateTarget(model, request, this.strategy.IsEnabled());
  }
}
