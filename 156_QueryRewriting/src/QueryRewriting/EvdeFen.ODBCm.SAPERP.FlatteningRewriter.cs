/*
 * Inherits GroupingRewriter's join rewriting unchanged, only passing the planner to it.
 */
namespace QueryRewriting {

  internal class FlatteningRewriter : GroupingRewriter {

    public FlatteningRewriter(QueryPlanner planner) : base(planner) {
    }
  }
}
