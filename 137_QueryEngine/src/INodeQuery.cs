/*
 * Runs a path query from a node, either pushing the results to a receiver or returning an array.
 */
namespace QueryEngine {
	internal interface INodeQuery {
		void Query(string path, QueryEngine.IDocumentNode node, QueryEngine.INodeReceiver receiver);
		QueryEngine.IDocumentNode[] Query(string path, QueryEngine.IDocumentNode node);
	}

}
