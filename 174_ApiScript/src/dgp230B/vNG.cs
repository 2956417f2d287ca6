using dgp230B;

namespace dgp230B {
  /// <summary>
  /// Represents the OP_REPLY message.
  /// </summary>
  /// <remarks>
  /// OP_REPLY is deprecated!
  /// - prior to MongoDB 2.6, the primary means of returning data in MongoDB
  /// - after MongoDB 2.6, this is only in response to OP_QUERY and OP_GET_MORE messages
  /// </remarks>
  internal sealed class vNG : vNX {

    /// <summary>
    /// The header.
    /// </summary>
    private MessageHeader header;

    /// <summary>
    /// The response flags.
    /// </summary>
    /// <remarks>
    /// Bit    Name              Description
    /// 0      CursorNotFound    Set when getMore is called but the cursor id is not valid at the server.
    ///                          Returned with zero results.
    /// 1      QueryFailure      Set when query failed. Results consist of one document containing an "$err"
    ///                          field describing the failure.
    /// 2      ShardConfigStale  Deprecated.
    /// 3      AwaitCapable      Always set for dbs since 1.9.0 (2011-03-18).
    /// 4-31   (Reserved)        Ignore and do not preserve. 
    /// </remarks>
    private int responseFlags;

    /// <summary>
    /// The cursor id.
    /// </summary>
    private long cursorId;

    /// <summary>
    /// The start cursor.
    /// </summary>
    private int startingFrom;

    /// <summary>
    /// How many elements are attached to this message.
    /// </summary>
    private int numberReturned;

    /// <summary>
    /// The document array.
    /// </summary>
    private vTT documents;

    /// <summary>
    /// A public constructor.
    /// </summary>
    /// <param name="header">the message</param>
    /// <param name="responseFlags">the response flags</param>
    /// <param name="cursorId">the cursor id</param>
    /// <param name="startingFrom">the starting cursor</param>
    /// <param name="numberReturned">the number returned</param>
    public vNG(MessageHeader header, int responseFlags, long cursorId, int startingFrom, int numberReturned)
        : base(header) {
      this.header = header;
      this.responseFlags = responseFlags;
      this.cursorId = cursorId;
      this.startingFrom = startingFrom;
      this.numberReturned = numberReturned;
      // The document array is built in the constructor, so it always exists once the reply is
      // created.
      Prepare();
    }

    /// <summary>
    /// Prepares for the response.
    /// </summary>
    private void Prepare() {
      documents = new vTT(cursorId, startingFrom, numberReturned);
    }

    /// <summary>
    /// Gets the returned count.
    /// </summary>
    /// <returns>the number of returned documents</returns>
    public override int YQ() {
      int count = this.numberReturned;
      return count;
    }

    /// <summary>
    /// Gets the server cursor to iterate with.
    /// </summary>
    /// <returns>the cursor</returns>
    public override long YV() {
      // A zero cursor id is passed through as is.
      long cursor = cursorId;
      return cursor;
    }
  }
}
