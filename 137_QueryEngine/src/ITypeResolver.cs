/*
 * Maps an expression to a marker style.
 */
namespace QueryEngine {
	internal interface ITypeResolver {
		QueryEngine.MarkerStyle Resolve(QueryEngine.Expr expression);
	}
}
