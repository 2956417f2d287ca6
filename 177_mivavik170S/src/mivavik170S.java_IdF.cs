/*
 * Streams a query's rows batch by batch. The constructor sends the query at once, and the
 * dispatcher routes each reply to its own reader by request id. While the cursor stays open and
 * rows are still owed, each reply triggers a request for more rows, stored as a batch with null
 * Rows under its id until it is reached. gl walks rows across batches, gB and gC step through
 * pages when pageMode is set, and gg releases every batch's parsed rows.
 */
using System;

namespace mivavik170S
{
	internal sealed class IdF : IAX
    {
		private long cursorId;
		private int rowIndex;
		private readonly IIU connection;
		private IdF.ReplyBatch currentBatch;
		private readonly IRs settings;
		private readonly QueryRequest query;
		/// <summary>
		/// Batches are keyed by request id as a string. A batch with null Rows has had its request
		/// sent, but its reply has not been parsed yet.
		/// </summary>
		private readonly AAz<string, IdF.ReplyBatch> batches = new AAz<string, IdF.ReplyBatch>();
		private readonly Idg dispatcher;
		private readonly Idl parserFactory;
		/// <summary>
		/// ParseReply reads reply bytes into this buffer, 4096 at a time.
		/// </summary>
		private readonly byte[] buffer = new byte[4096];
		/// <summary>
		/// gC finds the first page under this id.
		/// </summary>
		private readonly int firstRequestId;
		private readonly bool pageMode;
		/// <summary>
		/// Counts the rows still owed when query.p is nonzero. The sign of query.p is dropped, and
		/// when query.p is 0 nothing is subtracted.
		/// </summary>
		private int remaining;
		public IdF(IIU connection, QueryRequest query, Idl parserFactory):this(connection, query, parserFactory, false)
		{
		}
		public IdF(IIU connection, QueryRequest query, Idl parserFactory, bool pageMode)
		{
			cursorId = -1L;
			rowIndex = -1;
			currentBatch = null;
			this.connection = connection;
			settings = connection.o();
			this.parserFactory = parserFactory;
			this.query = query;
			this.dispatcher = connection.V();
			this.pageMode = pageMode;
			this.remaining = System.Math.Abs(query.p);
			firstRequestId = this.connection.f();
			SendQuery(query.bpg, query.H);
		}
		/// <summary>
		/// Advances one row. At the end of a batch it moves to the batch stored under NextRequestId
		/// and recurses, so a batch with no rows is passed over. Outside page mode the finished
		/// batch is released first; in page mode it is kept, which lets gC return to the first
		/// page.
		/// </summary>
		public bool gl()
		{
			bool hasRow;
			// rowIndex starts at -1, so in a 3-row batch calls yield rows 0, 1 and 2, and the
			// fourth call sees 2 + 1 >= 3.
			if(rowIndex + 1 >= currentBatch.Rows.ge())
			{
				if(!pageMode)
                {
					currentBatch.Rows.gP();
					batches.h("" + currentBatch.RequestId);
				}
				if(cursorId != 0L && (remaining > 0 || 0 == query.p))
				{
					// Each request for more rows is sent right after the previous reply; its id is
					// kept with the current batch.
					IdF.ReplyBatch next = batches.a("" + currentBatch.NextRequestId);
					// Null Rows means the reply has not been parsed; ReadBatch parses it now and
					// may send the following request.
					if(null == next.Rows)
					{
						ReadBatch(next);
                    }
					currentBatch = next;
					rowIndex = -1;

					hasRow = this.gl();
				}
				else
				{
					hasRow = false;
				}
				
			}
			else
			{
				rowIndex++;
				hasRow = true;
			}
			return hasRow;
		}
		public object gR(int index)
		{
			object[] row = currentBatch.Rows.gU(rowIndex);
			object value = row[index];
			return value;
		}
		/// <summary>
		/// Counts only the current batch's rows, not the whole result.
		/// </summary>
		public int gO()
		{
			int count = currentBatch.Rows.ge();
			return count;
		}
		/// <summary>
		/// Releases the current batch's rows and then every stored batch's rows, and empties the
		/// map. Batches whose replies were never read have null Rows and are skipped.
		/// </summary>
		public void gg()
		{
			if(currentBatch != null)
			{
				currentBatch.Rows.gP();
				currentBatch = null;
			}

			AEO keys = Rz.et<string, IdF.ReplyBatch>(batches);
			while(keys.OP())
			{
				string key = (string)keys.Oe();
				IdF.ReplyBatch batch = batches.a(key);
				if (batch.Rows != null)
				{
					batch.Rows.gP();
				}
			}
			batches.Clear();
		}
		/// <summary>
		/// Outside page mode, or once cursorId is 0, this returns false. Otherwise it makes the
		/// next batch current, takes its cursor id, and resets rowIndex so gl starts at that
		/// batch's first row.
		/// </summary>
		public bool gB()
		{
			if(this.pageMode)
			{
				bool hasNext = !(this.cursorId == 0L);
				if(hasNext)
				{
					int requestId = currentBatch.NextRequestId;
					// The next page is stored in batches under the id of the request sent with the
					// current page and is read here if its reply has not been parsed yet.
					IdF.ReplyBatch next = batches.a("" + requestId);
					// No request for more rows is sent once the limit has been reached, so there
					// is no next page.
					hasNext = next != null;
					if(hasNext)
					{
						if(null == next.Rows)
						{
							ReadBatch(next);
						}
						currentBatch = next;
						this.cursorId = next.CursorId;
						rowIndex = -1;
					}
				}
				return hasNext;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// gR then reads row index of the current batch directly. The index is not checked, and
		/// true is always returned.
		/// </summary>
		public bool gy(int index)
		{
			rowIndex = index;
			bool result = true;
			return result;
		}
		/// <summary>
		/// Rewinds by making the batch of firstRequestId current again and restoring its cursor id,
		/// so gB can follow the chain from the start.
		/// </summary>
		public bool gC()
		{
			if(!this.pageMode)
			{
				return false;
			} else
			{
				IdF.ReplyBatch first = batches.a("" + this.firstRequestId);
				this.currentBatch = first;
				this.cursorId = first.CursorId;
				this.rowIndex = -1;
				return true;
			}
		}
		/// <summary>
		/// The reader is registered with the dispatcher before the message is sent, so reply bytes
		/// for this id have somewhere to go. On a failure flag, the reader is unregistered before
		/// the error propagates.
		/// </summary>
		private void SendQuery(byte[] selector, byte[] fields)
		{
			int requestId = firstRequestId;
			byte[] message = IIX.L(requestId, query.q, query.w, selector, fields, query.a, query.p, query.j);
			IIR reader = IIR.t(this.query.S);
			dispatcher.X(requestId, reader);
			this.connection.G(message);
			IdJ reply = IdJ.i(reader, requestId);
			if (reply.E())
			{
				try
				{
					ThrowReplyError(reader);
				} finally
				{
					this.dispatcher.j(reply.o().E());
				}
			} else
			{
				if (query.p != 0)
				{
					// With a limit of 10 and a first reply of 4 rows, remaining drops to 6.
					remaining -= reply.L();
				}
				cursorId = reply.Y();
				int nextRequestId = -1;
				// The request for more rows is sent before this reply's body is parsed, and its id
				// becomes NextRequestId.
				if (cursorId != 0 && (remaining > 0 || 0 == query.p))
				{
					// The request asks for settings.k rows, capped by remaining: with k = 100 and
					// remaining = 6, it asks for 6.
					int count = settings.k;
					if (remaining > 0)
					{
						count = System.Math.Min(remaining, count);
					}
					nextRequestId = SendGetMore(cursorId, count);
				}
				IdF.ReplyBatch batch = new IdF.ReplyBatch();
				batch.Reader = reader;
				batch.Rows = new IIO();
				batch.RequestId = requestId;
				batch.CursorId = cursorId;
				batch.NextRequestId = nextRequestId;
				// The batch is stored before parsing, under the id that gC later looks up.
				batches.j("" + requestId, batch);
				IAV parser = parserFactory.BF(batch.Rows);
				this.currentBatch = batch;
				ParseReply(reader, parser);
			}
			this.dispatcher.j(reply.o().E());
		}
		/// <summary>
		/// Parses the error body into one row of code, $err and errmsg. It throws with the code and
		/// $err, or with errmsg when Rz.bp holds for $err.
		/// </summary>
		private void ThrowReplyError(IIR reader)
		{
			IAz rows = new IIO();
			IdU[] nodes = IdU.G("code, $err, errmsg", "code, $err, errmsg");
			IOI parser = new IOI(connection.o(), rows, nodes);
			this.ParseReply(reader, parser);
			object[] values = rows.gU(0);
			// The server may send the code as a number or as a string.
			string code = System.Convert.ToString(values[0]);
			string message = (string)values[1];
			if(Rz.bp(message))
			{
				message = (string)values[2];
			}
			throw IIl.n("ReplyResultSet", "Error code: [{0}] - \"{1}\".", code, message);
		}
		/// <summary>
		/// Registers a reader and sends a request for count more rows on the cursor. The batch it
		/// records has null Rows until ReadBatch parses the reply.
		/// </summary>
		private int SendGetMore(long cursor, int count)
		{
			// Each request gets a fresh id from the connection.
			int requestId = this.connection.f();
			byte[] message = IIX.K(requestId, this.query.q, this.query.w, count, cursor);
			IIR reader = IIR.t(this.query.S);
			this.dispatcher.X(requestId, reader);
			this.connection.G(message);
			IdF.ReplyBatch batch = new IdF.ReplyBatch();
			batch.Reader = reader;
			batch.Rows = null;
			batch.RequestId = requestId;
			batches.j("" + requestId, batch);
			return requestId;
		}
		/// <summary>
		/// Handles a batch whose request was already sent. It updates remaining and cursorId, sends
		/// the next request if rows are still owed, parses into a fresh row list, and makes the
		/// batch current.
		/// </summary>
		private void ReadBatch(IdF.ReplyBatch batch)
		{
			IdJ reply = IdJ.i(batch.Reader, batch.RequestId);
			if(reply.E())
			{
				try
				{
					ThrowReplyError(batch.Reader);
				} finally
				{
					this.dispatcher.j(reply.o().E());
				}
			} else
			{
				if(this.query.p != 0)
				{
					remaining -= reply.L();
				}
				cursorId = reply.Y();
				if(cursorId != 0 && (remaining > 0 || 0 == query.p))
				{
					int count = settings.k;
					if(remaining > 0)
					{
						count = System.Math.Min(remaining, count);
					}
					batch.NextRequestId = SendGetMore(cursorId, count);
				}
				batch.Rows = new IIO();
				batch.CursorId = cursorId;
				IAV parser = parserFactory.BF(batch.Rows);
				ParseReply(batch.Reader, parser);
				this.currentBatch = batch;
			}
			this.dispatcher.j(reply.o().E());
		}
		/// <summary>
		/// Feeds the reader to the parser until BH returns -1. A read of 0 feeds nothing and loops
		/// again, and any parser exception is wrapped in RU.
		/// </summary>
		private void ParseReply(IIR reader,IAV parser)
		{
			while(true)
			{
				int read = reader.BH(this.buffer);
				if (read > 0)
				{
					try
					{
						parser.sH(this.buffer, 0, read);
					} catch (Exception ex)
					{
						throw new RU("feedData2Parser", Rz.XK(ex));
					}
				}
				if(-1 == read)
					break;
			}
		}
		/// <summary>
		/// Holds one request and its reply. NextRequestId stays -1 when no further request was
		/// sent.
		/// </summary>
		private sealed class ReplyBatch
        {
			public IIR Reader;
			public IAz Rows;
			public int RequestId;
			public long CursorId;
			public int NextRequestId = -1;
		}
	}
}
