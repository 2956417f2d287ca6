/*
 * Reads reply bodies from the server. ReadReplyDocuments pulls the stream in 4096-byte chunks into
 * a sink until ReadBytes returns -1, passes the bytes through a CompressionCodec when the header
 * is a PagedReply, and then requires the stream to be caught up. ValidateReply reads the reply
 * once for only the code, $err and errmsg fields, and throws when an error text is found.
 * Otherwise it restores the stream offset so the same documents can be read again.
 */
using System;
namespace ApiScript.Translation {
   using System;
   internal abstract class ReplyReaderBase {
         private CompressionCodec codec;
         protected internal readonly ConnectionSettings settings;
         /// <summary>
         /// Reused by every read on this instance, so reads on one instance must not overlap.
         /// </summary>
         private readonly byte[] buffer = new byte[4096];
         protected internal ReplyReaderBase(ConnectionSettings settings) {
               this.settings = settings;
         }
         protected internal void ReadReplyDocuments(ByteStreamBase stream, ValueWriterBase sink, ReplyHeader header) {
               int count;
               if (header is PagedReply) {
                     // A new codec sized from the header's total count is made on each paged call,
                     // and Finish runs once the stream reports -1.
                     this.codec = new CompressionCodec(((PagedReply)header).GetTotalCount());
                     do {
                           count = stream.ReadBytes(buffer);
                           // A read of zero bytes writes nothing and the loop goes on, because
                           // only -1 ends it.
                           if (count > 0) {
                                 this.codec.FeedToSink(buffer, 0, count, sink);
                           }
                     } while (count != -1);
                     this.codec.Finish();
               } else {
                     do {
                           count = stream.ReadBytes(buffer);
                           if (count > 0) {
                                 try {
                                       sink.WriteBuffer(buffer, 0, count);
                                 } catch (System.Exception ex) {
                                       // Only in the unpaged branch are sink failures rewrapped as
                                       // a ServerVersionException with the source feedData2Parser.
                                       // Codec failures propagate as they are.
                                       throw new ServerVersionException("feedData2Parser", StringHelper.sY(ex));
                                 }
                           }
                     } while (count != -1);
               }
               // A stream that has not caught up after -1 raises an error naming the K() value of
               // the header's connection.
               if (!stream.IsCaughtUp()) {
                     string message = "Unable to read the documents of reply message response to {0}.";
                     object[] args = new object[1];
                     args[0] = header.GetConnection().K();
                     throw ErrorMessages.CreateException(null, message, args);
               }
         }
         protected internal void ValidateReply(ByteStreamBase stream, ReplyHeader header) {
               IMessageBuffer messages = new MessageBuffer();
               string[] keys = new string[] { "code", "$err", "errmsg" };
               string[] names = new string[] { "code", "$err", "errmsg" };
               FieldPathNode[] errorFields = FieldPathNode.ParseNodeArray(keys, names);
               RowWriter writer = new RowWriter(settings, messages, errorFields);
               // The offset is saved before reading so the checked documents can be read again by
               // the caller.
               int offset = stream.GetCurrentOffset();
               ReadReplyDocuments(stream, writer, header);
               // Only the first row is inspected, and $err wins over errmsg. When JJ holds for
               // both texts, no error is thrown even though a row exists.
               if (messages.GetCount() != 0) {
                     object[] row = messages.GetMessage(0);
                     object code = row[0];
                     string error = (string)row[1];
                     string errorMessage = (string)row[2];
                     object[] args;
                     if (!StringHelper.JJ(error)) {
                           args = new object[2];
                           args[0] = code;
                           args[1] = error;
                           throw ErrorMessages.CreateException("ReplyResultSet", "Error code: [{0}] - \"{1}\".", args);
                     }
                     if (!StringHelper.JJ(errorMessage)) {
                           args = new object[2];
                           args[0] = code;
                           args[1] = errorMessage;
                           throw ErrorMessages.CreateException("ReplyResultSet", "Error code: [{0}] - \"{1}\".", args);
                     }
               }
               // The offset is restored only on the path where no error is thrown.
               stream.SetCurrentOffset(offset);
         }
   }
}
