/*
 * Reads query results in batches over a shared connection. The constructor sends the query at
 * once. Each request registers a buffer with the connection's reply assembler under its request id
 * and streams the reply into a fresh batch through a builder's feeder. It then takes the server
 * cursor id from column pos of the first row and unregisters. Advance walks the rows of the
 * current batch and sends a get-more request for the next batch while that id is nonzero.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace DataProvider
{
	internal sealed class DocumentCursor : IResultCursor
	{
		/// <summary>
		/// Server cursor id: -1 before the first reply, and 0 once no further batches remain.
		/// </summary>
		private long currentCID;
		/// <summary>
		/// Index of the current row in the batch; -1 means before the first row, so Advance must
		/// run before GetValue.
		/// </summary>
		private int recordCounter;
		private IMessageQueue currentCursor;

		private readonly MongoConnection2 c;
		private readonly ConnectionInfo connectionInfo;
		private readonly ReplyAssembler assembler;
		private readonly ResponseBuilderBase queryBuilder;
		private readonly ResponseBuilderBase getMoreBuilder;
		private readonly int pos;
		/// <summary>
		/// Read buffer reused for every chunk; only the first count bytes of each read are handed
		/// to the feeder.
		/// </summary>
		private readonly byte[] b = new byte[4096];

		protected internal DocumentCursor (MongoConnection2 c, ConnectionInfo connectionInfo, ResponseBuilderBase queryBuilder, ResponseBuilderBase getMoreBuilder, int pos)
		{
			this.pos = pos;
			currentCID = -1L;
			recordCounter = -1;
			currentCursor = null;
			this.c = c;
			this.queryBuilder = queryBuilder;
			this.getMoreBuilder = getMoreBuilder;
			this.connectionInfo = connectionInfo;
			assembler = c.GetContext ();
			feedData (connectionInfo);
		}

		private void feedData (ConnectionInfo child)
		{
			int id = c.NextRequestId ();
			byte[] dataBytes = MessageFactory.BuildQueryMessage (id, connectionInfo.host, MessageFactory.CommandCollection, child.pendingBytes, child.bufferedBytes, child.sentCount, child.receivedCount, child.useSsl);
			BufferedChannel buffer = BufferedChannel.Create (child.version);
			assembler.Register (id, buffer);
			c.Send (dataBytes);

			ResponseHeader header = ResponseHeader.ReadHeader (buffer, id);
			currentCursor = new ResponseBuffer ();
			ResponseFeeder feeder = queryBuilder.CreateResponse (currentCursor);

			feed (buffer, feeder);

			if (currentCursor.GetCount () > 0) {
				Object obj = currentCursor.GetMessage (0) [pos];
				currentCID = NameUtil.ParseLong ((string)obj, 0L);
			} else {
				currentCID = 0L;
			}

			assembler.Unregister (header.GetSource ().GetId ());
		}

		private void feed (BufferedChannel buffer, ResponseFeeder feeder)
		{
			// A read of 0 bytes loops again and only -1 ends the reply; parser failures surface as
			// DataAccessException.
			while (true) {
				int count = buffer.Read (b);
				if (count > 0) {
					try {
						feeder.Feed (b, 0, count);
					} catch (Exception ex) {
						throw new DataAccessException ("feedData2Parser", NameUtil.GetMessage (ex));
					}
				}

				if (count == -1) {
					break;
				}
			}
		}

		private void getCursor (long currentCID)
		{
			int id = c.NextRequestId ();
			byte[] dataBytes = MessageFactory.BuildGetMoreCommand (id, connectionInfo.host, connectionInfo.database, currentCID, c.GetSettings ().SlaveOk);
			BufferedChannel buffer = BufferedChannel.Create (connectionInfo.version);
			assembler.Register (id, buffer);
			c.Send (dataBytes);

			IMessageQueue results = new ResponseBuffer ();
			ResponseFeeder feeder = getMoreBuilder.CreateResponse (results);
			ResponseHeader header = ResponseHeader.ReadHeader (buffer, id);

			feed (buffer, feeder);

			if (results.GetCount () > 0) {
				Object obj = results.GetMessage (0) [pos];
				this.currentCID = NameUtil.ParseLong ((string)obj, 0L);
			} else {
				this.currentCID = 0L;
			}

			currentCursor = results;
			recordCounter = -1;
			assembler.Unregister (header.GetSource ().GetId ());
		}

		public bool Advance ()
		{
			bool nextFlag;
			// Example: with a 2-row batch and cursor id 42, the first two calls return true for
			// rows 0 and 1. The third finds 2 >= 2, fetches the next batch, which resets the index
			// to -1, and recurses to return that batch's first row. With cursor id 0 it returns
			// false instead.
			if (recordCounter + 1 >= currentCursor.GetCount ()) {
				if (currentCID != 0L) {
					getCursor (currentCID);
					nextFlag = Advance ();
				} else {
					nextFlag = false;
				}
			} else {
				recordCounter++;
				nextFlag = true;
			}

			return nextFlag;
		}

		public Object GetValue (int colId)
		{
			object obj = currentCursor.GetMessage (recordCounter) [colId];
			return obj;
		}
		public int BatchCount ()
		{			
			return currentCursor.GetCount ();
		}
		public void Close ()
		{
			if (currentCursor != null) {
				currentCursor.ClearAll ();
				currentCursor = null;
			}
		}

		public Boolean HasPendingRows ()
		{
			return false;
		}
		public Boolean IsNullAt (int colId)
		{
			return false;
		}
		public Boolean CanSeek ()
		{
			return false;
		}

	}
}
