/*
 * Tests whether an expression is a count target and rewrites it against that target.
 */
namespace QueryEngine {
	internal interface ReferenceRewriter {
		bool IsCountTarget(QueryEngine.Expr target, QueryEngine.Expr expression);
		QueryEngine.Expr RewriteCount(QueryEngine.Expr target, QueryEngine.Expr expression);
	}

}
