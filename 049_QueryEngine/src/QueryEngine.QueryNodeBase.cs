/*
 * Empty abstract root of the query node hierarchy; it holds no state.
 */
namespace QueryEngine {
	internal abstract class QueryNodeBase {
		protected QueryNodeBase() {
		}
	}
}
