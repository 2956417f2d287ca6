/*
 * Adds nothing to QueryRewriter beyond a constructor passing the planner through.
 */
namespace QueryRewriting {

  internal class DefaultQueryRewriter : QueryRewriter {

    public DefaultQueryRewriter(QueryPlanner planner) : base(planner) {
    }
  }
}
