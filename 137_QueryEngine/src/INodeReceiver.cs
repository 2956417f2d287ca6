/*
 * Receives an array of nodes.
 */
namespace QueryEngine {
	internal interface INodeReceiver {
		void Receive(QueryEngine.IDocumentNode[] nodes);
	}

}
