/*
 * Reply reader whose cursor state is always a NestedCursor, so rows are projected from each
 * document's first child.
 */
namespace ApiScript.Translation {
	internal sealed class QueryCursorFactory : CursorReplyReader {

		public QueryCursorFactory(MongoConnection connection, ByteStreamBase stream) : base(connection, stream) {
		}

		protected internal override QueryCursor CreateCursorState(bool nested) {
			QueryCursor cursor = new NestedCursor(settings);
			return cursor;
		}
	}
}
