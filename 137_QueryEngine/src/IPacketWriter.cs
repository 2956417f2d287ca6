/*
 * Begins and ends a packet around a document editor.
 */
namespace QueryEngine {
	internal interface IPacketWriter {
		void BeginPacket(QueryEngine.IDocumentEditor document);
		void EndPacket(QueryEngine.IDocumentEditor document);
	}
}
