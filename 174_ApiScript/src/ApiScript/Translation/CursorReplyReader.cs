/*
 * Reads a cursor reply batch by batch into a QueryCursor. The first TryReadNextBatch call parses
 * the reply stream passed to the constructor. Later calls fetch more through
 * CommandClient.QueryGetMore until the cursor id is 0, and then it returns false. ApplyProjection
 * and ApplySortAndProjection hand the current cursor state the caller's buffer and fields, and do
 * nothing before the first batch.
 */
using System;
namespace ApiScript.Translation {
   using System;
   internal class CursorReplyReader : ReplyReaderBase {
         private MongoConnection connection;
         private QueryCursor cursor;
         private ByteStreamBase stream;
         public CursorReplyReader(MongoConnection connection, ByteStreamBase stream) : base(connection.GetSettings()) {
               this.connection = connection;
               this.stream = stream;
         }
         public bool TryReadNextBatch() {
               if (cursor == null) {
                     this.ReadFirstBatch();
                     return true;
               }
               if (cursor.GetCursorId() == 0L) {
                     return false;
               }
               FetchMore(cursor.GetCursorId());
               return true;
         }
         public void ApplyProjection(IMessageBuffer messages, FieldPathNode[] fields) {
               if (cursor != null) {
                     cursor.ReadBatches(fields, messages);
               }
         }
         public void ApplySortAndProjection(IMessageBuffer messages, FieldPathNode[] fields, FieldPathNode root, FieldPathNode[] nestedFields) {
               if (cursor != null) {
                     cursor.ReadCursorBatch(fields, root, nestedFields, messages);
               }
         }
         private void FetchMore(long cursorId) {
               string cursorNamespace = cursor.GetCursorNamespace();
               string database = settings.Database;
               // Two namespace forms are handled. The one tested against the "cursors." prefix
               // keeps the configured database. In the other form, the text before and after the
               // first '.' supplies the database and the namespace.
               if (StringHelper.L(cursorNamespace, "cursors.", false)) {
                     cursorNamespace = StringUtility.A(cursorNamespace, "cursors.".Length);
               } else {
                     int separator = cursorNamespace.IndexOf('.');
                     database = StringUtility.f(cursorNamespace, 0, separator);
                     cursorNamespace = StringUtility.A(cursorNamespace, separator + 1);
               }
               ByteStreamBase reply = new CommandClient(connection).QueryGetMore(database, cursorNamespace, cursorId);
               // The record and page nodes are taken from the old cursor state before it is
               // replaced and set on the new one, so every batch is read with the nodes of the
               // first.
               BsonNode recordNode = cursor.GetRecordNode();
               BsonNode pageNode = cursor.GetPageNode();
               cursor = this.CreateCursorState(true);
               cursor.SetRecordNode(recordNode);
               cursor.SetPageNode(pageNode);
               ReplyHeader header = ReplyHeader.Read(reply);
               ReadReplyDocuments(reply, cursor, header);
               // After each fetched batch, the K() value of the header's connection is passed to
               // the session state, the same as after the first batch.
               connection.GetSessionState().w(header.GetConnection().K());
         }
         private void ReadFirstBatch() {
               // RequireMinimumServerVersion checks the settings against Version3_0 before any
               // reply bytes are read.
               SharedHelpers.RequireMinimumServerVersion(ServerVersion.Version3_0, settings);
               ReplyHeader header = ReplyHeader.Read(stream);
               connection.GetSessionState().w(header.GetConnection().K());
               cursor = this.CreateCursorState(true);
               ReadReplyDocuments(stream, cursor, header);
         }
         /// <summary>
         /// Virtual so a derived reader can supply its own QueryCursor, and every batch gets a
         /// fresh state from here.
         /// </summary>
         protected internal virtual QueryCursor CreateCursorState(bool tailable) {
               QueryCursor state = new QueryCursor(settings);
               return state;
         }
   }
}
