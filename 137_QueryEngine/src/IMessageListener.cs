/*
 * Receives one document or a list of nodes.
 */
namespace QueryEngine {
	internal interface IMessageListener {
		void OnMessage(QueryEngine.IDocumentEditor document);
		void OnMessages(QueryEngine.ItemList<QueryEngine.IDocumentNode> nodes);
	}
}
