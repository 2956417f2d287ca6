using System;

namespace mivavik170B {
	/// <summary>
	/// This class sends a query to the server and reads the replies in batches, requesting more
	/// records from the server-side cursor when needed.
	/// </summary>
	internal sealed class gDB : ggu {
		/// <summary>
		/// The server-side cursor id.
		/// </summary>
		private long cursorId;
		/// <summary>
		/// The index of the record that is currently being read in the batch.
		/// </summary>
		private int rowIndex;
		/// <summary>
		/// The current page (batch) of records.
		/// </summary>
		private gDB.Page currentPage;
		/// <summary>
		/// The connection used to send requests.
		/// </summary>
		private readonly gHw connection;
		/// <summary>
		/// A network implementation parameters object.
		/// </summary>
		private readonly gHI parameters;
		/// <summary>
		/// The state of the request sent to the server.
		/// </summary>
		private readonly QueryRequest request;
		/// <summary>
		/// Routes the replies of the server to the requests.
		/// </summary>
		private readonly gDx dispatcher;
		/// <summary>
		/// Creates the parsers that fill the batches of records.
		/// </summary>
		private readonly gDo parserFactory;
		/// <summary>
		/// The request id of the initial query.
		/// </summary>
		private readonly int firstRequestId;
		/// <summary>
		/// True when a paged cursor is generated.
		/// </summary>
		private readonly bool paged;
		/// <summary>
		/// The number of records that are still to be fetched.
		/// </summary>
		private int remaining;
		/// <summary>
		/// Defaults to the non-paged form, which releases each batch once it has been read.
		/// </summary>
		public gDB(gHw connection, QueryRequest request, gDo parserFactory) : this(connection, request, parserFactory, false){
		}
		/// <summary>
		/// Maps a string representation of a request id to its page.
		/// </summary>
		private wgM<string, gDB.Page> pages = new wgM<string, gDB.Page>();
		/// <summary>
		/// A buffer for the reply data.
		/// </summary>
		private readonly byte[] readBuffer = new byte[4096];

		public gDB(gHw connection, QueryRequest request, gDo parserFactory, bool paged){
			cursorId = -1L;
			rowIndex = -1;
			currentPage = null;
			this.connection = connection;
			parameters = connection.m();
			this.parserFactory = parserFactory;
			this.request = request;
			dispatcher = connection.C();
			this.paged = paged;
			// The limit may be negative, so its absolute value is taken; 0 means there is no
			// limit.
			remaining = System.Math.Abs(request.h);
			firstRequestId = this.connection.w();
			// The query is sent from the constructor, so the first page is already filled when the
			// object is returned.
			SendQuery(request.S, request.Q);
		}
		/// <summary>
		/// Move to the next record in the buffered batch. If no record, go to the next batch; if no next batch,
		/// return false.
		/// </summary>
		public bool oM(){
			// Assumes the first page exists; if SendQuery threw, currentPage is null.
			bool flag = rowIndex + 1 >= currentPage.Batch.oQ();
			gDB.Page next;
			bool result;
			if (!flag){
				rowIndex++;
				result = true;
			} else{
				// Without paging, the finished batch is released and its page is forgotten, so
				// earlier pages cannot be visited again.
				flag = this.paged;
				if (!flag){
					currentPage.Batch.oH();
					pages.i(string.Concat((object)currentPage.RequestId));
				}

				// If end of query, no more to get
				flag = cursorId == 0L || remaining <= 0 && !(0 == request.h);
				if (!flag){
					// Each getMore is sent before the previous reply is parsed; the next page is
					// stored under the request id of the getMore sent with the current page.
					next = pages.y(string.Concat((object)currentPage.NextRequestId));

					// A page that has not been read yet has a null batch; reading it also sends
					// the following getMore.
					flag = !(null == next.Batch);
					if (!flag){
						ReadPage(next);
					}

					currentPage = next;
					rowIndex = -1;
					// The recursive call goes on past empty batches until a record is found or the
					// end is reached.
					result = this.oM();
				} else{
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Gets the value of a field.
		/// </summary>
		/// <param name="index">An index from 0 to the number of fields minus 1.</param>
		/// <returns>The value of a specific field.</returns>
		public object oe(int index){
			// Only valid after oM has returned true; when rowIndex is -1 there is no current
			// record.
			object value = currentPage.Batch.oa(rowIndex)[index];
			return value;
		}
		/// <summary>
		/// Gets the number of records in the batch.
		/// </summary>
		public int @or(){
			int count = currentPage.Batch.oQ();
			return count;
		}
		/// <summary>
		/// Cleans up the buffered batches.
		/// </summary>
		public void oo(){
			bool flag = currentPage == null;
			if (!flag){
				currentPage.Batch.oH();
				currentPage = null;
			}

			// Releases the batches of every remaining page, including getMore replies that were
			// never read.
			wTA keys = VD.ux<string, gDB.Page>(pages);
			while (keys.rH()){
				string key = (string)keys.rQ();
				gDB.Page page = pages.y(key);

				flag = page.Batch == null;
				if (!flag){
					page.Batch.oH();
				}
			}

			pages.Clear();
		}
		/// <summary>
		/// Moves to the next page of a paged cursor.
		/// </summary>
		public bool oY(){
			bool hasMore;
			bool result;
			bool flag = this.paged;
			if (!flag){
				result = false;
			} else{
				// Moves on only while the current cursor id is not 0 and a next page was requested;
				// a next page that has not been read yet is read first.
				hasMore = cursorId != 0L;
				if (hasMore){
					int requestId = currentPage.NextRequestId;
					gDB.Page next = pages.y(string.Concat((object)requestId));
					// No getMore is sent once the limit has been reached, so there is no next page.
					hasMore = next != null;
					if (hasMore){
						if (null == next.Batch){
							ReadPage(next);
						}
						currentPage = next;
						cursorId = next.CursorId;
						rowIndex = -1;
					}
				}
				result = hasMore;
			}
			return result;
		}
		/// <summary>
		/// Sets the index of the current record within the page.
		/// </summary>
		public bool ox(int index){
			rowIndex = index;
			bool result = true;
			return result;
		}
		/// <summary>
		/// Moves to the first page of a paged cursor.
		/// </summary>
		public bool oU(){
			bool result;
			bool flag = this.paged;
			if (!flag){
				result = false;
			} else{
				// Relies on the pages not having been removed, which paging ensures because oM
				// keeps them when paged is set.
				gDB.Page first = pages.y(string.Concat((object)firstRequestId));
				currentPage = first;
				cursorId = first.CursorId;
				rowIndex = -1;
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Sends a query to the server and reads the first reply.
		/// </summary>
		/// <param name="query">The query document.</param>
		/// <param name="fields">The fields document.</param>
		private void SendQuery(byte[] query, byte[] fields){
			int requestId = firstRequestId;
			byte[] message = gHu.g(requestId, request.H, request.w, query, fields, request.u, request.h, request.N);

			// The response is registered with the dispatcher before the message is sent, so a
			// reply arriving quickly is not reported as an unknown request id.
			ggJ response = ggJ.k(request.d);
			dispatcher.D(requestId, response);

			this.connection.q(message);
			gDg reply = gDg.O(response, requestId);

			if (reply.F()){
				try{
					ThrowError(response);
				} finally{
					dispatcher.E(reply.m().D());
				}
			} else{
				// Records are counted against the limit only when a limit was given, so remaining
				// stays at its starting value when the limit is 0.
				if (request.h != 0){
					remaining -= reply.b();
				}

				cursorId = reply.E();
				int nextRequestId = -1;

				// get the subsequent records with getmore message. 
				if (cursorId != 0L && (remaining > 0 || 0 == request.h)){
					int batchSize = parameters.X;
					if (remaining > 0){
						batchSize = System.Math.Min(remaining, batchSize);
					}

					nextRequestId = SendGetMore(cursorId, batchSize);
				}

				gDB.Page page = new gDB.Page();
				page.Response = response;
				page.Batch = new ggA();
				page.RequestId = requestId;
				page.CursorId = cursorId;
				page.NextRequestId = nextRequestId;
				pages.R(string.Concat((object)requestId), page);

				ggq parser = parserFactory.YI(page.Batch);
				currentPage = page;

				Feed(response, parser);
			}

			dispatcher.E(reply.m().D());
		}
		/// <summary>
		/// Process request that responses with error.
		/// </summary>
		private void ThrowError(ggJ response){
			ggM errorBatch = new ggA();
			// A fresh parser pulls three fields from the error document; errmsg is used when $err
			// is empty.
			gDw[] errorPaths = gDw.y("code, $err, errmsg", "code, $err, errmsg");
			gDC parser = new gDC(this.connection.m(), errorBatch, errorPaths);
			Feed(response, parser);

			object[] errRow = errorBatch.oa(0);

			// The server may send the code as a number or as a string.
			string code = System.Convert.ToString(errRow[0]);

			string errMessage = (string)errRow[1];
			bool flag = !VD.vQ(errMessage);
			if (!flag){
				errMessage = (string)errRow[2];
			}

			string source = "ReplyResultSet";
			string format = "Error code: [{0}] - \"{1}\".";
			object[] args = new object[2];
			args[0] = code;
			args[1] = errMessage;
			throw gHo.h(source, format, args);
		}
		/// <summary>
		/// Sends a request to the server to get more records of a server-side cursor.
		/// </summary>
		private int SendGetMore(long cursor, int batchSize){
			// Every getMore gets a new request id; its page is stored with a null batch until oM
			// reads it.
			int requestId = this.connection.w();
			byte[] message = gHu.y(requestId, request.H, request.w, batchSize, cursor);

			ggJ response = ggJ.k(request.d);
			dispatcher.D(requestId, response);

			this.connection.q(message);

			gDB.Page page = new gDB.Page();
			page.Response = response;
			page.Batch = null;
			page.RequestId = requestId;
			pages.R(string.Concat((object)requestId), page);
			return requestId;
		}
		/// <summary>
		/// Reads the reply of a getMore request into its page.
		/// </summary>
		private void ReadPage(gDB.Page page){
			gDg reply = gDg.O(page.Response, page.RequestId);

			if (reply.F()){
				try{
					ThrowError(page.Response);
				} finally{
					dispatcher.E(reply.m().D());
				}
			} else{
				if (request.h != 0){
					remaining -= reply.b();
				}

				// If there are no more records, the cursor id is zero.
				cursorId = reply.E();

				// As in SendQuery, > is used, so no getMore is sent once the limit has been
				// reached.
				if (cursorId != 0L && (remaining > 0 || 0 == request.h)){
					int batchSize = parameters.X;
					if (remaining > 0){
						batchSize = System.Math.Min(remaining, batchSize);
					}

					page.NextRequestId = SendGetMore(cursorId, batchSize);
				}

				page.Batch = new ggA();
				page.CursorId = cursorId;

				ggq parser = parserFactory.YI(page.Batch);
				Feed(page.Response, parser);

				currentPage = page;
			}

			dispatcher.E(reply.m().D());
		}
		/// <summary>
		/// Receive a buffered bson document from the server.
		/// </summary>
		private void Feed(ggJ response, ggq parser){
			while (true){
				// Reads until the response reports -1; a read of 0 returns nothing to the parser
				// and goes on waiting.
				int read = response.Yl(readBuffer);

				bool flag = read <= 0;
				if (!flag){
					try{
						// Parser failures are wrapped so that the caller sees a single exception
						// type.
						parser.Wl(readBuffer, 0, read);
					} catch (System.Exception ex){
						throw new HY("feedData2Parser", VD.lk(ex));
					}
				}

				flag = !(-1 == read);
				if (!flag){
					break;
				}
			}
		}
		private sealed class Page {
			public ggJ Response;
			public ggM Batch;
			public int RequestId;
			public long CursorId;
			public int NextRequestId = -1;
		}
	}
}
