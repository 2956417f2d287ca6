/*
 * Checks whether an expression can be resolved and resolves it to an Expr.
 */
namespace QueryEngine {
	internal interface IColumnResolver {
		QueryEngine.Expr Resolve(QueryEngine.Expression column);
		bool CanResolve(QueryEngine.Expression column);
	}

}
