/*
 * Writes one document or a list of nodes.
 */
namespace QueryEngine {
	internal interface IMessageSink {
		void Write(QueryEngine.IDocumentEditor document);
		void WriteAll(QueryEngine.ItemList<QueryEngine.IDocumentNode> nodes);
	}
}
