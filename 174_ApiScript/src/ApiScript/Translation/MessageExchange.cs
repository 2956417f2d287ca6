/*
 * Sends wire messages over a MongoConnection and reads their replies. Each public method takes a
 * request id, either a new one from NextRequestId or one supplied by the caller. It opens a
 * stream, registers that stream with the session state under the id, and sends the bytes.
 * ExecuteStreamed and ExecuteWithSettings then read the reply header and copy the body into a
 * BsonTreeWriter or a BsonDocumentWriter. The OpenRequestStream methods return the stream for the
 * caller to read. The buffer and the codec are instance fields shared by all calls on one
 * instance.
 */
#region MessageExchange
namespace ApiScript.Translation
{
  internal sealed class MessageExchange
  {
    private readonly MongoConnection connection;
    private CompressionCodec codec;
    /// <summary>
    /// Reused for every read, so each ReadBytes call delivers at most 4096 bytes.
    /// </summary>
    private readonly byte[] buffer = new byte[4096];
    // コンストラクタ
    public MessageExchange(MongoConnection connection) {
      this.connection = connection;
    }
    // 公開されているメンバ/メソッド
    public BsonTreeWriter ExecuteStreamed(MessageWriterBase message) {
      int requestId = connection.NextRequestId();
      ByteStreamBase stream = ByteStreamBase.Create(1, connection);
      SendRequest(message, requestId, stream);
      ReplyHeader reply = ReplyHeader.Read(stream);
      // The tree writer is created from the reply's CursorId before any body bytes are copied into
      // it.
      BsonTreeWriter writer = new BsonTreeWriter(reply.CursorId());
      ReadIntoTree(stream, writer, reply);
      connection.GetSessionState().w(reply.GetConnection().K());
      BsonTreeWriter result = writer;
      return result;
    }
    public BsonDocumentWriter ExecuteWithSettings(MessageWriterBase message) {
      int requestId = connection.NextRequestId();
      ByteStreamBase stream = ByteStreamBase.Create(1, connection);
      SendRequest(message, requestId, stream);
      ReplyHeader reply = ReplyHeader.Read(stream);
      BsonReader reader = null;
      if (connection.GetSettings().SslCertBytes != null) {
        // When SslCertBytes is configured, a PayloadCommand built with those bytes reads the
        // documents; otherwise a plain BsonReader is used.
        reader = new PayloadCommand(null, connection.GetSettings().SslCertBytes);
      }
      else {
        reader = new BsonReader((IBsonReaderHandler)null);
      }
      BsonDocumentWriter writer = new BsonDocumentWriter((IBsonReaderHandler)null, reader);
      ReadIntoDocument(stream, writer, reply);
      connection.GetSessionState().w(reply.GetConnection().K());
      BsonDocumentWriter result = writer;
      return result;
    }
    public ByteStreamBase OpenRequestStream(MessageWriterBase message)
    {
     int requestId = connection.NextRequestId();
     ByteStreamBase stream = ByteStreamBase.Create(1, connection);
     SendRequest(message, requestId, stream);
     ByteStreamBase result = stream;
     return result;
    }
    /// <summary>
    /// Same as OpenRequestStream, except that the caller's id is used instead of a new one from
    /// NextRequestId.
    /// </summary>
    public ByteStreamBase OpenRequestStreamWithId(MessageWriterBase message, int requestId)
    {
     ByteStreamBase stream = ByteStreamBase.Create(1, connection);
     SendRequest(message, requestId, stream);
     ByteStreamBase result = stream;
     return result;
    }
    private void SendRequest(MessageWriterBase message, int requestId, ByteStreamBase stream) {
      byte[] bytes = message.Dq();
      // The request id is written little-endian at byte offset 4 of the serialized message. The
      // stream is then registered under that id before SendMessage, so it is known by the time the
      // message goes out.
      LittleEndianWriter.P(bytes, 4, requestId);
      connection.GetSessionState().f(requestId, stream);
      connection.SendMessage(bytes);
    }
    private void ReadIntoTree(ByteStreamBase stream, BsonTreeWriter writer, ReplyHeader reply) {
      do {
        // A return of -1 ends the loop; a return of 0 writes nothing and reads again.
        int count = stream.ReadBytes(buffer);
        if (count > 0) {
          writer.WriteBytes(buffer, 0, count);
        }
        if (-1 == count) {
          connection.GetSessionState().w(reply.GetConnection().K());
          break;
        }
      }
      while(true);
    }
    private void ReadIntoDocument(ByteStreamBase stream, BsonDocumentWriter writer, ReplyHeader reply) {
      // Paged replies pass through the compression codec. A new codec is made for each paged
      // reply, sized from that reply's total count.
      if ((object)reply is PagedReply paged) {
        // The codec is rebuilt from each paged reply's GetTotalCount, so nothing carries over from
        // a previous reply.
        codec = new CompressionCodec(paged.GetTotalCount());
        do {
          int count = stream.ReadBytes(buffer);
          if (count > 0) {
            codec.FeedToStream(buffer, 0, count, writer);
          }
          if (-1 == count) {
            break;
          }
        }
        while(true);
        // Finish is called once, after ReadBytes has returned -1.
        codec.Finish();
      }
      else {
        do {
          int count = stream.ReadBytes(buffer);
          if (count > 0) {
            writer.WriteBytes(buffer, 0, count);
          }
          if (-1 == count) {
            break;
          }
        }
        while(true);
      }
      // If the stream is not caught up after the loop ends, the reply's documents were not fully
      // read, and the exception names the reply's connection K() value.
      if (!stream.IsCaughtUp()) {
        const string message = "Unable to read the documents of reply message response to {0}.";
        object[] args = new object[] { reply.GetConnection().K(), };
        throw ErrorMessages.CreateException(null, message, args);
      }
    }
  }   // MessageExchange
} // namespace ApiScript.Translation
#endregion MessageExchange
