using System;

namespace DbBatchProcessing
{
    /// <summary>
    /// Cursor is the cursor to get the result set from mongodb.
    /// </summary>
    internal sealed class ResultStreamReader : GsB
    {
        private readonly GWs connection;
        private readonly CommandSpec commandSpec;
        private readonly GRc request;
        private readonly GRh replyRegistry;
        private readonly GRv feedService;
        private readonly int firstRequestId;
        private readonly bool isGetMore;

        private long cursorId;
        private int rowIndex;
        private int remaining;

        // we need this structure to cache the reply data,
        // so when run the next cursor method , there is not need to wait for the mongodb to return the data.
        private readonly ValueMap<string, ChunkEntry> chunkCache = new ValueMap<string, ChunkEntry>();
        private readonly byte[] readBuffer = new byte[4096];
        private ChunkEntry currentChunk;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultStreamReader"/> class.
        /// </summary>
        /// <param name="connection"> The connection.</param>
        /// <param name="request"> The request.</param>
        /// <param name="feedService">The feed service.</param>
        public ResultStreamReader(GWs connection, GRc request, GRv feedService)
            : this(connection, request, feedService, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultStreamReader"/> class.
        /// </summary>
        /// <param name="connection"> The connection.</param>
        /// <param name="request"> The request.</param>
        /// <param name="feedService">The feed service.</param>
        /// <param name="isGetMore"> The flag to indicate if this cursor instance is used for get more operation.</param>
        public ResultStreamReader(GWs connection, GRc request, GRv feedService, bool isGetMore)
        {
            this.cursorId = -1L;
            // -1 puts the reader before the first row, so AdvanceRow must be called before
            // GetValue.
            this.rowIndex = -1;
            this.currentChunk = null;

            this.connection = connection;
            this.commandSpec = connection.c();
            this.feedService = feedService;
            this.request = request;
            this.replyRegistry = connection.l();

            this.isGetMore = isGetMore;
            // A negative request.u counts by its size, so -50 and 50 both allow 50 rows.
            this.remaining = Math.Abs(request.u);

            // The first request id is also the cache key of the first chunk, which
            // RewindToFirstChunk uses.
            this.firstRequestId = this.connection.I();

            this.SendQuery(request.k, request.bwx);
        }

        /// <summary> 
        /// Moves to next row.
        /// </summary>
        /// <returns><c>true</c> if success.</returns>
        public bool AdvanceRow()
        {
            if (this.rowIndex + 1 < this.currentChunk.rowBuffer.QE())
            {
                this.rowIndex++;
                return true;
            }

            // Without get-more mode, consumed chunks are freed at once. In get-more mode they stay
            // cached so RewindToFirstChunk and AdvanceChunk can reach them again.
            if (!this.isGetMore)
            {
                this.currentChunk.rowBuffer.Qb();
                this.chunkCache.V(this.currentChunk.chunkId.ToString());
            }

            // Reading stops when the cursor id is zero, or when a row limit is set and used up. A
            // zero request.u means no limit.
            if ((0L == this.cursorId) || ((0 >= this.remaining) && (0 != this.request.u)))
            {
                return false;
            }

            // The next chunk is looked up under the request id of the get-more that was sent when
            // the current chunk was read.
            var next = this.chunkCache.M(this.currentChunk.nextChunkId.ToString());
            // A null row buffer marks a get-more whose reply has not been parsed yet; it is parsed
            // here on first use.
            if (null == next.rowBuffer)
            {
                this.HandleGetMoreReply(next);
            }

            this.currentChunk = next;
            this.rowIndex = -1;
            // If the new chunk holds no rows, this recurses into the chunk after it, until rows
            // are found or the stop test above ends the read.
            return this.AdvanceRow();
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="columnIndex">Column index.</param>
        public object GetValue(int columnIndex)
        {
            var value = this.currentChunk.rowBuffer.mA(this.rowIndex)[columnIndex];
            return value;
        }

        /// <summary>
        /// Gets the row count.
        /// </summary>
        /// <returns>Row count.</returns>
        public int GetChunkRowCount()
        {
            var count = this.currentChunk.rowBuffer.QE();
            return count;
        }

        /// <summary>
        /// Close current cursor.
        /// </summary>
        public void ReleaseChunks()
        {
            if (null != this.currentChunk)
            {
                this.currentChunk.rowBuffer.Qb();
                this.currentChunk = null;
            }

            var keys = QueryHelpers.ie<string, ChunkEntry>(this.chunkCache);
            while (keys.mb())
            {
                var key = (string)keys.mE();
                var chunk = this.chunkCache.M(key);

                // Chunks whose get-more reply was never parsed have no buffer to free.
                if (null != chunk.rowBuffer)
                {
                    chunk.rowBuffer.Qb();
                }
            }

            this.chunkCache.Clear();
        }

        /// <summary>
        /// Supports the get more.
        /// </summary>
        /// <returns><c>True</c>, if the cursor can support get more feature, <c>False</c>Un support.</returns>
        public bool AdvanceChunk()
        {
            bool hasMore;

            if (!this.isGetMore)
            {
                return false;
            }

            hasMore = !(0L == this.cursorId);
            if (hasMore)
            {
                var chunkId = this.currentChunk.nextChunkId;
                var next = this.chunkCache.M(chunkId.ToString());
                // No get-more is sent once the row limit is used up, so there is no next chunk.
                hasMore = null != next;
                if (hasMore)
                {
                    // A chunk whose reply has not been parsed yet is parsed here first.
                    if (null == next.rowBuffer)
                    {
                        this.HandleGetMoreReply(next);
                    }

                    this.currentChunk = next;
                    // The cursor id is taken from the chunk, so the stop test matches the chunk now
                    // current.
                    this.cursorId = next.offset;
                    this.rowIndex = -1;
                }
            }

            return hasMore;
        }

        /// <summary>
        /// Move the row to the specified row position.
        /// </summary>
        /// <param name="index">Row position.</param>
        /// <returns>Success or not.</returns>
        public bool SetRowIndex(int index)
        {
            this.rowIndex = index;
            return true;
        }

        /// <summary>
        /// Moves to the first chunk.
        /// </summary>
        /// <returns> Success or not.</returns>
        public bool RewindToFirstChunk()
        {
            if (!this.isGetMore)
            {
                return false;
            }

            var first = this.chunkCache.M(this.firstRequestId.ToString());
            this.currentChunk = first;
            this.cursorId = first.offset;
            this.rowIndex = -1;

            return true;
        }

        private void SendQuery(byte[] query, 
                                     byte[] fields)
        {
            var requestId = this.firstRequestId;
            var block1 = GWB.G(requestId, this.request.N, this.request.P, query, fields, this.request.G, this.request.u, this.request.bww);

            var packet = GWG.I(this.request.C);
            // The packet is registered under the request id before the send, so the id is known
            // when its reply comes back.
            this.replyRegistry.N(requestId, packet);

            this.connection.O(block1);

            var reply = GRW.q(packet, requestId);
            // An error reply throws from HandleErrorResponse, so no chunk is cached for it.
            if (reply.I())//error response
            {
                try
                {
                    this.HandleErrorResponse(packet);
                }
                finally
                {
                    this.replyRegistry.f(reply.R().H());
                }
            }
            else
            {
                if (0 != this.request.u)
                {
                    // Only a set limit is counted down. With remaining 50 and 20 rows in the
                    // reply, 30 are left.
                    this.remaining -= reply.G();
                }

                this.cursorId = reply.a();
                var nextChunkId = -1;

                // Before this batch is parsed, the next get-more is already sent, so its reply can
                // arrive while the current rows are read. With remaining 30 and a batch size of
                // 100, it asks for 30; with no row limit it asks for the full batch size.
                if ((0L != this.cursorId) && ((0 < this.remaining) || (0 == this.request.u)))
                {
                    var count = this.commandSpec.P;
                    if (0 < this.remaining)
                    {
                        count = Math.Min(this.remaining, count);
                    }

                    nextChunkId = this.SendGetMore(this.cursorId, count);
                }

                var chunk = new ChunkEntry();
                chunk.packet = packet;
                chunk.rowBuffer = new GWx();
                chunk.chunkId = requestId;
                chunk.offset = this.cursorId;
                chunk.nextChunkId = nextChunkId;

                this.chunkCache.M(requestId.ToString(), chunk);

                var parser = this.feedService.Qm(chunk.rowBuffer);
                this.currentChunk = chunk;
                this.FeedParser(packet, parser);
            }

            this.replyRegistry.f(reply.R().H());
        }

        /// <summary>
        /// Handles the error response. 
        /// </summary>
        /// <param name="packet">Error Response.</param>
        private void HandleErrorResponse(GWG packet)
        {
            GsU buffer = new GWx();
            // The error reply is read as three columns: code, $err and errmsg, in that order.
            NameBuilder[] names = NameBuilder.bF("code, $err, errmsg", "code, $err, errmsg");
            GAY parser = new GAY(this.connection.c(), buffer, names);

            this.FeedParser(packet, parser);

            var row = buffer.mA(0);
            // The server may send the code as a number or as a string.
            string code = Convert.ToString(row[0]);
            string message = (string)row[1];
            // When Yh holds for the $err text, the errmsg column is used as the message instead.
            if (QueryHelpers.Yh(message))
            {
                message = (string)row[2];
            }

            throw GWv.P("ReplyResultSet", "Error code: [{0}] - \"{1}\".", new object[] { code, message });
        }

        /// <summary>
        /// Sends the get more reqeust.
        /// </summary>
        /// <param name="cursor">Cursor id.</param>
        /// <param name="count">Return column count.</param>
        private int SendGetMore(long cursor, int count)
        {
            var requestId = this.connection.I();
            var h0 = GWB.k(requestId, this.request.N, this.request.P, count, cursor);

            var packet = GWG.I(this.request.C);
            this.replyRegistry.N(requestId, packet);

            this.connection.O(h0);

            var chunk = new ChunkEntry();
            chunk.packet = packet;
            // The reply is not read here. The null row buffer tells AdvanceRow to parse it later.
            chunk.rowBuffer = null;
            chunk.chunkId = requestId;
            this.chunkCache.M(requestId.ToString(), chunk);
            return requestId;
        }

        /// <summary>
        /// Handles the get more reqeust.
        /// </summary>
        /// <param name="chunk">Last Cached.</param>
        private void HandleGetMoreReply(ChunkEntry chunk)
        {
            var reply = GRW.q(chunk.packet, chunk.chunkId);
            if (reply.I())
            {
                try
                {
                    this.HandleErrorResponse(chunk.packet);
                }
                finally
                {
                    this.replyRegistry.f(reply.R().H());
                }
            }
            else
            {
                if (0 != this.request.u)
                {
                    this.remaining -= reply.G();
                }

                this.cursorId = reply.a();

                if ((0L != this.cursorId) && ((0 < this.remaining) || (0 == this.request.u)))
                {
                    int count = this.commandSpec.P;
                    if (0 < this.remaining)
                    {
                        count = Math.Min(this.remaining, count);
                    }

                    chunk.nextChunkId = this.SendGetMore(this.cursorId, count);
                }

                chunk.rowBuffer = new GWx();
                // The offset keeps the cursor id that came with this batch, for AdvanceChunk and
                // RewindToFirstChunk.
                chunk.offset = this.cursorId;

                var parser = this.feedService.Qm(chunk.rowBuffer);

                this.FeedParser(chunk.packet, parser);
                this.currentChunk = chunk;
            }

            this.replyRegistry.f(reply.R().H());
        }

        /// <summary>
        /// Feed the reply data to  parser
        /// </summary>
        /// <param name="packet">Reply packet.</param>
        /// <param name="parser">Service.</param>
        private void FeedParser(GWG packet, GsM parser)
        {
            while (true)
            {
                // The packet is read in pieces of up to 4096 bytes into one shared buffer. A read
                // of 0 bytes loops again, and only -1 ends the feed.
                var bytesRead = packet.md(this.readBuffer);
                if (0 < bytesRead)
                {
                    try
                    {
                        parser.ig(this.readBuffer, 0, bytesRead);
                    }
                    catch (Exception ex)
                    {
                        // Parser failures are rethrown with the feedData2Parser tag.
                        throw new iQ("feedData2Parser", QueryHelpers.Gt(ex));
                    }
                }

                if (-1 == bytesRead)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Query result.
        /// </summary>
        private sealed class ChunkEntry
        {
            public GWG packet;
            public GsU rowBuffer;
            public int chunkId;
            public long offset;
            public int nextChunkId = -1;
        }
    }
}
