/*
 * Selects a child node by query and returns a bundle by name and index.
 */
namespace QueryEngine {
	internal interface IResultSetNode {
		QueryEngine.IResultSetNode Select(string query);
		IBundle GetBundle(string name, int index);
	}
}
