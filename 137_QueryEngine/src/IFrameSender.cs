/*
 * Parses a table description from a document editor.
 */
namespace QueryEngine {
	internal interface IFrameSender {
		void ParseTableDescription(QueryEngine.IDocumentEditor document);
	}
}
