namespace ApiScript.Translation {

        /**
     * Reads the batches of a server cursor and exposes the returned documents row by row.
     */
    internal sealed class CursorFetcher : ReplyReaderBase, ResultEnumeratorBase {
        /**
         * Cursor ID on the server side.
         */
        private long cursorId;

        /**
         * Position within the current batch.
         */
        private int position;

        /// <summary>
        /// Batch being read; null after Close.
        /// </summary>
        private CursorFetcher.FetchState current;

        /**
         * Connection to the server.
         */
        private readonly MongoConnection connection;

        /**
         * Settings of the connection.
         */
        private readonly ConnectionSettings connectionSettings;

        /**
         * Request for the query or command.
         */
        private readonly FindRequest2 request;

        /**
         * Reassembles the replies of the connection.
         */
        private readonly ReplyReassembler reassembler;

        /**
         * Creates the writers for the received documents.
         */
        private readonly CursorFactory factory;

        /**
         * ID of the request message.
         */
        private int requestId;

        /**
         * Whether the batches are kept so that the cursor can be rewound.
         */
        private readonly bool keepBatches;

        /**
         * The number of records still to read when a limit is specified.
         */
        private int remaining;

        /**
         * Constructor. Sends the request as a command.
         */
        public CursorFetcher(MongoConnection connection, FindRequest2 request, CursorFactory factory) : this(connection, request, factory, false) {
        }

        /// <summary>
        /// Batches by request ID as a string; a batch is added when its request is sent and filled
        /// once its reply is read.
        /// </summary>
        private ColumnMap<string, CursorFetcher.FetchState> states = new ColumnMap<string, CursorFetcher.FetchState>();

        /**
         * Constructor. Sends the request as a command.
         */
        public CursorFetcher(MongoConnection connection, FindRequest2 request, CursorFactory factory, bool keepBatches) : base(connection.GetSettings()) {

            cursorId = -1;
            position = -1;
            current = null;
            this.connection = connection;
            connectionSettings = connection.GetSettings();
            this.factory = factory;
            this.request = request;
            reassembler = connection.GetSessionState();
            this.keepBatches = keepBatches;
            // A negative limit counts the same as a positive one; 0 means no limit.
            remaining = System.Math.Abs(request.LimitValue);
            requestId = this.connection.NextRequestId();
            // The first request is sent and its reply read within the constructor, so current is
            // set as soon as construction finishes.
            SendInitialRequest(request);
        }

        /**
         * Moves to the next element, fetching the next batch when the current one is exhausted.
         */
        public bool MoveNext() {

            FetchState next;
            // If the position of the cursor exceeds the end of the batch,
            if (position + 1 >= current.Messages.GetCount()) {
                if (!keepBatches) {
                    current.Messages.ClearMessages();
                    // This call form removes the key; it is the same form UnregisterReply uses.
                    states.j(current.RequestId + "");
                }

                // The next batch is fetched only while the server cursor is open and the limit has
                // not been used up.
                if (this.cursorId != 0L && (remaining > 0 || 0 == request.LimitValue)) {
                    // Shifts to the next batch.
                    next = states.U(current.NextRequestId + "");
                    // A batch without messages has been requested but not yet read; otherwise,
                    // when batches are kept, it was already read and only its cursor ID is
                    // restored.
                    if (null == next.Messages) {
                        this.ReadNextBatch(next);
                    } else {
                        this.cursorId = next.CursorId;
                    }

                    current = next;
                    position = -1;

                    // Recursion copes with an empty batch; every empty batch in a row adds a
                    // level.
                    return MoveNext();
                } else {
                    return false;
                }
            }

            position++;
            return true;
        }

        /**
         * Gets the value of the column specified by the cursor.
         *
         * @param column The specified column. The range is "0-(size-1)".
         * @return The object. If there is no value in the column, Null is returned.
         */
        public object GetValue(int column) {

            // Valid only after a MoveNext that returned true; before that, position is -1.
            object result = current.Messages.GetMessage(position)[column];
            return result;
        }

        /**
         * Gets the number of rows in the current batch.
         *
         * @return The number of rows in the current batch.
         */
        public int Count() {
            int result;
            if (current.Messages == null) {
                this.ReadNextBatch(current);
            }
            result = current.Messages.GetCount();
            return result;
        }

        /**
         * Releases the acquired resources.
         */
        public void Close() {
            if (current != null) {
                // Assumes current has messages; a batch that was requested but not read has none.
                current.Messages.ClearMessages();
                current = null;
            }

            KeyEnumerator keys = StringHelper.ks<string, FetchState>(states);
            while (keys.Vk()) {
                string key = (string)keys.VS();
                // Release the documents of every batch still held.
                FetchState state = states.U(key);
                if (state.Messages != null) {
                    state.Messages.ClearMessages();
                }
            }
            // Every batch is released, and the cursor cannot be used after this.
            states.Clear();
        }

        /**
         * Moves to the next kept batch.
         */
        public bool Rewind() {
            if (keepBatches) {
                // A cursor ID of 0 means no batch follows, so there is nothing to move to.
                bool hasMore = this.cursorId != 0L;
                if (hasMore) {
                    int nextRequestId = current.NextRequestId;
                    FetchState state = states.U(nextRequestId + "");
                    // No batch is requested once the limit has been used up, so there is none to move to.
                    hasMore = state != null;
                    if (hasMore) {
                        if (null == state.Messages) {
                            this.ReadNextBatch(state);
                        }
                        current = state;
                        this.cursorId = state.CursorId;
                        position = -1;
                    }
                }
                return hasMore;
            } else {
                return false;
            }
        }

        /**
         * Positioning the cursor.
         */
        public bool SeekTo(int index) {
            // No bounds check; the next GetValue fails if the index is outside the batch.
            position = index;
            return true;
        }

        /**
         * Moves back to the first batch when batches are kept.
         */
        public bool SeekToStart() {
            if (keepBatches) {
                // The first batch is stored under the request ID of the initial reply.
                FetchState state = states.U(requestId + "");
                current = state;
                this.cursorId = state.CursorId;
                position = -1;
                return true;
            } else {
                return false;
            }
        }

        private void SendInitialRequest(FindRequest2 findRequest) {
            ByteStreamBase stream = null;
            ReplyHeader reply;
            try {
                // A request with a projection takes the writer path; query and sort are then not
                // sent.
                if (findRequest.Projection != null) {
                    stream = new CommandClient(connection).SendQueryWithWriter(findRequest.DatabaseName, findRequest.CollectionName, findRequest.SkipCount, findRequest.LimitValue, findRequest.Projection);
                } else {
                    stream = new CommandClient(connection).SendQueryBytes(findRequest.DatabaseName, findRequest.CollectionName, findRequest.SkipCount, findRequest.LimitValue, findRequest.Query, findRequest.Sort);
                }
            } catch (System.Exception ex) {
                throw new ServerVersionException((string)null, StringHelper.sY(ex), ex);
            }

            // Check the response.
            reply = ReplyHeader.Read(stream);
            // Get the ID of the response message.
            requestId = reply.GetConnection().GetWriteTimeout();
            this.ValidateReply(stream, reply);

            if (request.LimitValue != 0) {
                // With a limit of 0 there is no limit, so nothing is counted down.
                remaining -= reply.ReturnedCount();
            }

            CursorFetcher.FetchState state = new CursorFetcher.FetchState();

            // Get the cursor ID on the server side
            this.cursorId = reply.CursorId();
            if (this.cursorId != 0L && (remaining > 0 || 0 == request.LimitValue)) {
                int batchSize = connectionSettings.PageSize;

                // The batch size is capped by the rows still to read; a limit of 250 with 100
                // returned and a page size of 500 requests 150.
                if (remaining > 0) {
                    batchSize = System.Math.Min(remaining, batchSize);
                }
                // Request the next batch in advance.
                state.NextRequestId = connection.NextRequestId();
                RequestNextBatch(state.NextRequestId, this.cursorId, batchSize);
            }
            state.Stream = stream;
            state.Messages = new MessageBuffer();
            state.RequestId = requestId;
            state.CursorId = this.cursorId;
            states.j(requestId + "", state);

            ValueWriterBase writer = factory.CreateCursor(state.Messages);
            current = state;

            // The documents are read only after the state is registered and current is set.
            ReadReplyDocuments(stream, writer, reply);

            // The reply stream is unregistered once it has been fully read.
            reassembler.UnregisterReply(reply.GetConnection().GetWriteTimeout());
        }

        private void RequestNextBatch(int nextRequestId, long serverCursorId, int batchSize) {
            ByteStreamBase stream = null;
            try {
                stream = new CommandClient(connection).SendQueryBatch(request.DatabaseName, request.CollectionName, batchSize, serverCursorId, nextRequestId);
            } catch (System.Exception ex) {
                throw new ServerVersionException((string)null, StringHelper.sY(ex), ex);
            }

            CursorFetcher.FetchState state = new CursorFetcher.FetchState();
            state.Stream = stream;
            // Null messages mark the batch as requested but not yet read.
            state.Messages = null;
            state.RequestId = nextRequestId;
            states.j(nextRequestId + "", state);
        }

        private void ReadNextBatch(CursorFetcher.FetchState state) {

            ReplyHeader reply = ReplyHeader.Read(state.Stream);

            if (connection.GetSettings().Verbosity >= 3) {
                connection.LogQueryResponse(reply.GetConnection().GetReadTimeout(), reply.GetConnection().GetWriteTimeout(), reply.CursorId(), reply.ReturnedCount());
            }

            if (request.LimitValue != 0) {
                remaining -= reply.ReturnedCount();
            }

            this.cursorId = reply.CursorId();
            // As in SendInitialRequest, remaining > 0 is tested, so no further batch is requested
            // once the limit has been used up.
            if (this.cursorId != 0L && (remaining > 0 || 0 == request.LimitValue)) {
                int batchSize = connectionSettings.PageSize;

                if (remaining > 0) {
                    // Request no more than the remaining count.
                    batchSize = System.Math.Min(remaining, batchSize);
                }

                state.NextRequestId = connection.NextRequestId();
                RequestNextBatch(state.NextRequestId, this.cursorId, batchSize);
            }

            state.Messages = new MessageBuffer();
            state.CursorId = this.cursorId;

            ValueWriterBase writer = factory.CreateCursor(state.Messages);

            ReadReplyDocuments(state.Stream, writer, reply);

            current = state;

            // The batch's stream is released from the reassembler after its documents are read.
            reassembler.UnregisterReply(reply.GetConnection().GetWriteTimeout());
        }

        /**
         * State of one batch of the server cursor.
         */
        private sealed class FetchState {
            /**
             * Response stream.
             */
            public ByteStreamBase Stream;

            /**
             * Documents read from the response.
             */
            public IMessageBuffer Messages;

            /**
             * ID of the request of this batch.
             */
            public int RequestId;

            /**
             * Cursor ID returned with this batch.
             */
            public long CursorId;

            /**
             * ID of the request for the next batch.
             */
            public int NextRequestId;

            /// <summary>
            /// The fields are set one by one by CursorFetcher.
            /// </summary>
            public FetchState() { }
        }

    }

}
