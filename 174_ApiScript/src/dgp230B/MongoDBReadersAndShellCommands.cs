/*
 * Turns query replies from a MongoDB connection into rows, and parses `db.<path>.find(...)` shell
 * commands into a collection path, a filter and a projection. The batch cursor sends its query
 * while it is being constructed. It stores each reply as a batch keyed by request id and asks for
 * the following batch ahead of time. A handler from the row handler factory fills the batch's rows
 * when that batch is first needed. The row readers wrap a cursor and convert each raw value to the
 * column's target type. ResponseDispatcher splits incoming bytes into messages by their 16-byte
 * header and hands each message to the response registered under its request id.
 */
#pragma warning disable 0219
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
using EvdeFen.Expression;

namespace dgp230B {
	/// <summary>
	/// Base class for the cursor-backed row readers. It keeps the settings and the converter taken
	/// from `settings.dtt`, which ConvertValue uses for every type change.
	/// </summary>
	internal abstract class MongoDBValueReader {
		protected internal readonly jbX Converter;
		protected internal readonly vTL Settings;
		protected internal MongoDBValueReader(vTL settings) {
			Converter = settings.dtt;
			Settings = settings;
		}
		/// <summary>
		/// Null always comes back as null. Source type 6 is a long tick count, and sources 1 and 9
		/// are strings that go through `Ga.Nc`; none of these three reach the switch. Source 6 with
		/// a target other than 6 or 16 does reach it. For example, source 6 with target 8 returns
		/// `Converter.HP(value, 0d)`.
		/// </summary>
		protected internal object ConvertValue(jWj column, int targetType, object value) {
			if (null == value) {
				return value;
			}
			int sourceType = column.R();
			if (sourceType == 6) {
				if (targetType == 6) {
					long ticks = (long)value;
					// A tick count below `vNW.dur` is read as no value and gives null instead of a
					// converted date.
					if (ticks < vNW.dur) {
						return null;
					}
					return vsM.gw(ticks);
				}
				if (targetType == 16) {
					return vsM.m((long)value, Converter);
				}
			} else {
				// With target 16 a type 1 value is returned as the raw string; every other target
				// gets the bytes from `Ga.Nc`.
				if (sourceType == 1) {
					if (targetType == 16) {
						return value;
					}
					return Ga.Nc((string)value);
				}
				if (sourceType == 9) {
					byte[] bytes = Ga.Nc((string)value);
					string typeName = vMv.D(131);
					// The bytes are reordered with `vNW.D` using `Settings.M`, only when either
					// column property equals the name from `vMv.D(131)`. Otherwise they go to the
					// Guid conversion unchanged.
					if (Ga.uQ(typeName, column.TQ("__SOURCE_BSON_TYPE_NAME")) || Ga.uQ(typeName, column.TQ("other:datasourcedatatype"))) {
						bytes = vNW.D(bytes, Settings.M);
					}
					System.Guid guid = Converter.y((object)bytes);
					if (targetType == 16) {
						return Converter.HA((object)guid, null);
					}
					return guid;
				}
			}
			// Each case passes a fallback (false, 0, 0L, 0f, 0d, zero decimal or null) as the
			// converter's second argument. Any target type not listed returns the value unchanged.
			switch (targetType) {
			case 3:
				return Converter.HF(value, false);
			case 2:
				return Converter.Hr(value, 0);
			case 10:
				return Converter.HI(value, 0);
			case 11:
				return Converter.Hd(value, 0);
			case 12:
				return Converter.Hs(value, 0L);
			case 15:
				return Converter.HO(value, 0f);
			case 8:
				return Converter.HP(value, 0d);
			case 7:
				return Converter.Hg(value, ZeroDecimal);
			case 16:
				return Converter.HA(value, null);
			}
			return value;
		}
		private static readonly decimal ZeroDecimal = new decimal(0);
	}
	/// <summary>
	/// Forward-only reader over a cursor. Nx steps the cursor, NK converts to the column's own type
	/// R(), Ne refuses every position, and Nd reports -1.
	/// </summary>
	internal sealed class MongoDBRowReader : MongoDBValueReader, eD {
		private readonly vHX cursor;
		private readonly jWj[] columns;
		public MongoDBRowReader(jWj[] columns, vHX cursor, vTL settings) : base(settings) {
			this.columns = columns;
			this.cursor = cursor;
		}
		public bool Nj() {
			return false;
		}
		public bool Nx() {
			return cursor.YC();
		}
		public bool Ne(int position) {
			return false;
		}
		public void NT() {
			cursor.Yj();
		}
		public jWj[] NA() {
			return columns;
		}
		public object NK(int index) {
			int targetType = columns[index].R();
			return ur(index, targetType);
		}
		/// <summary>
		/// Reads slot `index` of the cursor's current row, so it is only valid after Nx returned
		/// true. When the result is a ya and `Settings.dtj` is set, the value is replaced with its
		/// `Kd()` result.
		/// </summary>
		public object ur(int index, int targetType) {
			object value = ConvertValue(columns[index], targetType, cursor.gH(index));
			if (value is ya && Settings.dtj) {
				value = ((ya)value).Kd();
			}
			return value;
		}
		public int Ns() {
			return columns.Length;
		}
		public int Nd() {
			return -1;
		}
		public void Nu(Za listener) {
		}
	}
	/// <summary>
	/// Reader with no rows. Nx is always false and every value read is null, while NA still returns
	/// the columns it was given. Ns reports 0 even when that column list is not empty.
	/// </summary>
	internal sealed class EmptyRowReader : eD {
		private readonly jWj[] columns;
		public EmptyRowReader() : this(new jWj[0]) {
		}
		public EmptyRowReader(jWj[] columns) {
			this.columns = columns;
		}
		public bool Nj() {
			return false;
		}
		public bool Nx() {
			return false;
		}
		public bool Ne(int position) {
			return false;
		}
		public void NT() {
		}
		public jWj[] NA() {
			return columns;
		}
		public object NK(int index) {
			return null;
		}
		public object ur(int index, int targetType) {
			return null;
		}
		public int Ns() {
			return 0;
		}
		public int Nd() {
			return 0;
		}
		public void Nu(Za listener) {
		}
	}
	/// <summary>
	/// Same as MongoDBRowReader, except that column `i` is read from cursor slot `i +
	/// columnOffset`. With an offset of 2, column 0 reads slot 2, so the columns array describes
	/// only the slots from the offset on.
	/// </summary>
	internal sealed class OffsetRowReader : MongoDBValueReader, eD {
		private readonly vHX cursor;
		private readonly jWj[] columns;
		private readonly int columnOffset;
		public OffsetRowReader(jWj[] columns, vHX cursor, int columnOffset, vTL settings) : base(settings) {
			this.columns = columns;
			this.cursor = cursor;
			this.columnOffset = columnOffset;
		}
		public bool Nj() {
			return false;
		}
		public bool Nx() {
			return cursor.YC();
		}
		public bool Ne(int position) {
			return false;
		}
		public void NT() {
			cursor.Yj();
		}
		public jWj[] NA() {
			return columns;
		}
		public object NK(int index) {
			int targetType = columns[index].R();
			return ur(index, targetType);
		}
		public object ur(int index, int targetType) {
			object value = ConvertValue(columns[index], targetType, cursor.gH(index + columnOffset));
			if (value is ya && Settings.dtj) {
				value = ((ya)value).Kd();
			}
			return value;
		}
		public int Ns() {
			return columns.Length;
		}
		public int Nd() {
			return -1;
		}
		public void Nu(Za listener) {
		}
	}
	/// <summary>
	/// Reader that also lets the caller move between rows and batches by passing the calls to the
	/// cursor. Ms sets the row inside the current batch, jr counts that batch's rows, jP rewinds to
	/// the first batch and jO jumps to the next. jP and jO return false unless the cursor was built
	/// scrollable.
	/// </summary>
	internal sealed class ScrollableRowReader : MongoDBValueReader, eD, PWO {
		private readonly vHX cursor;
		private readonly jWj[] columns;
		public ScrollableRowReader(jWj[] columns, vHX cursor, vTL settings) : base(settings) {
			this.columns = columns;
			this.cursor = cursor;
		}
		public bool Ms(int row) {
			return cursor.gC(row);
		}
		public int jr() {
			return cursor.YM();
		}
		public void Md(int row) {
		}
		public int jF() {
			return 0;
		}
		public bool jP() {
			return cursor.YT();
		}
		public bool jO() {
			return cursor.Yx();
		}
		public bool jg() {
			return true;
		}
		public bool Nj() {
			return false;
		}
		public bool Nx() {
			return cursor.YC();
		}
		public bool Ne(int position) {
			// Of all positions, only -1 is handled; it rewinds through jP, so the next Nx call
			// returns the first row again.
			if (-1 == position) {
				return jP();
			}
			return false;
		}
		public void NT() {
			cursor.Yj();
		}
		public jWj[] NA() {
			return columns;
		}
		public object NK(int index) {
			int targetType = columns[index].R();
			return ur(index, targetType);
		}
		public object ur(int index, int targetType) {
			object value = ConvertValue(columns[index], targetType, cursor.gH(index));
			if (value is ya && Settings.dtj) {
				value = ((ya)value).Kd();
			}
			return value;
		}
		public int Ns() {
			return columns.Length;
		}
		public int Nd() {
			return -1;
		}
		public void Nu(Za listener) {
		}
	}
	/// <summary>
	/// Passes rows and values straight through to the inner reader, but builds its own column
	/// metadata from the select items. Select item `i` is matched to inner column `i`, so the inner
	/// reader needs at least as many columns as there are items.
	/// </summary>
	internal sealed class AliasedRowReader : eD {
		private readonly eD inner;
		private jWj[] columns;
		public AliasedRowReader(eD inner, PTk<PTG> selectItems) {
			this.inner = inner;
			columns = new jWj[selectItems.m()];
			jWj[] source = this.inner.NA();
			for (int i = 0; i < columns.Length; i++) {
				// Every property is copied from the source column except these. The fourth and
				// fifth come from the item's `sw()` when it has one and from the source's `L()`
				// and `sP()` otherwise, and the sixth and seventh come from the item's `U()` and
				// `X()`.
				jWc column = new jWc(source[i].E(), source[i].m(), source[i].p(), selectItems.f(i).sw() != null ? selectItems.f(i).sw().D() : source[i].L(), selectItems.f(i).sw() != null ? selectItems.f(i).sw().o() : source[i].sP(), selectItems.f(i).U(), selectItems.f(i).X(), source[i].R(), source[i].o(), source[i].D(), source[i].t(), source[i].h(), source[i].wE(), source[i].wm(), source[i].wp(), source[i].wL(), source[i].wa(), source[i].wR(), source[i].wo(), source[i].wD(), source[i].wt(), jWM.i(source[i]));
				columns[i] = column;
			}
		}
		public bool Nj() {
			return false;
		}
		public bool Nx() {
			return inner.Nx();
		}
		public bool Ne(int position) {
			return false;
		}
		public void NT() {
			inner.NT();
		}
		public jWj[] NA() {
			return columns;
		}
		public object NK(int index) {
			return inner.NK(index);
		}
		public object ur(int index, int targetType) {
			return inner.ur(index, targetType);
		}
		public int Ns() {
			return columns.Length;
		}
		public int Nd() {
			return -1;
		}
		public void Nu(Za listener) {
		}
	}
	/// <summary>
	/// The batches map holds one Batch per request id, written as a decimal string. A cursor id of
	/// 0 from a reply ends the reading; -1 means no reply has been read yet. `remaining` counts the
	/// rows still allowed under a limit, and it is only updated when the limit is non-zero.
	/// </summary>
	internal sealed class MongoDBBatchCursor : vLO, vHX {
		private long cursorId;
		private int rowIndex;
		private MongoDBBatchCursor.Batch current;
		private readonly vHR connection;
		private readonly vTL settings;
		private readonly MongoDBQueryOptions options;
		private readonly ResponseDispatcher dispatcher;
		private readonly RowHandlerFactory handlerFactory;
		private int requestId;
		private readonly bool scrollable;
		private int remaining;
		public MongoDBBatchCursor(vHR connection, MongoDBQueryOptions options, RowHandlerFactory handlerFactory) : this(connection, options, handlerFactory, false) {
		}
		private jsG<string, MongoDBBatchCursor.Batch> batches = new jsG<string, MongoDBBatchCursor.Batch>();
		public MongoDBBatchCursor(vHR connection, MongoDBQueryOptions options, RowHandlerFactory handlerFactory, bool scrollable) : base(connection.U()) {
			cursorId = -1L;
			rowIndex = -1;
			current = null;
			this.connection = connection;
			settings = connection.U();
			this.handlerFactory = handlerFactory;
			this.options = options;
			dispatcher = connection.D();
			this.scrollable = scrollable;
			// The sign of the limit is dropped, so a limit of -5 gives 5 rows. A limit of 0 means
			// no limit, and every stop test also checks `options.Limit` before it trusts
			// `remaining`.
			remaining = System.Math.Abs(options.Limit);
			requestId = this.connection.i();
			OpenCursor(options);
		}
		/// <summary>
		/// Steps to the next row of the current batch. When the batch is used up, non-scrollable
		/// mode frees its rows and drops it from the map. The method then stops on cursor id 0 or a
		/// reached limit, loads the next batch if it has no rows yet, and calls itself. With 3 rows
		/// and rowIndex 2, the test 3 &lt; 3 fails and the cursor moves on. An empty batch is
		/// skipped by the recursive call.
		/// </summary>
		public bool YC() {
			if (rowIndex + 1 < current.Rows.YA()) {
				rowIndex++;
				return true;
			}
			if (!scrollable) {
				current.Rows.Ys();
				batches.q(string.Concat((object)current.RequestId));
			}
			if (cursorId == 0L || remaining <= 0 && 0 != options.Limit) {
				return false;
			}
			MongoDBBatchCursor.Batch next = batches.X(string.Concat((object)current.NextRequestId));
			if (null == next.Rows) {
				LoadBatch(next);
			} else {
				// A batch that is already loaded only occurs in scrollable mode, when a batch is
				// visited again; its stored cursor id is restored so the stop test uses it.
				cursorId = next.CursorId;
			}
			current = next;
			rowIndex = -1;
			return YC();
		}
		/// <summary>
		/// Valid only after YC or gC has placed `rowIndex` inside the current batch.
		/// </summary>
		public object gH(int index) {
			return current.Rows.gj(rowIndex)[index];
		}
		public int YM() {
			if (current.Rows == null) {
				LoadBatch(current);
			}
			return current.Rows.YA();
		}
		/// <summary>
		/// Frees the rows of the current batch and of every stored batch, then empties the map.
		/// After this the cursor can no longer give rows.
		/// </summary>
		public void Yj() {
			if (current != null) {
				current.Rows.Ys();
				current = null;
			}
			vvO keys = Ga.Lw<string, MongoDBBatchCursor.Batch>(batches);
			while (keys.gC()) {
				string key = (string)keys.gH();
				MongoDBBatchCursor.Batch batch = batches.X(key);
				if (batch.Rows != null) {
					batch.Rows.Ys();
				}
			}
			batches.Clear();
		}
		/// <summary>
		/// Jumps to the next batch even if rows of the current batch were not read. It returns
		/// false when the last reply's cursor id is 0.
		/// </summary>
		public bool Yx() {
			if (!scrollable) {
				return false;
			}
			bool hasMore = cursorId != 0L;
			if (hasMore) {
				int nextRequestId = current.NextRequestId;
				MongoDBBatchCursor.Batch next = batches.X(string.Concat((object)nextRequestId));
				if (null == next.Rows) {
					LoadBatch(next);
				}
				current = next;
				cursorId = next.CursorId;
				rowIndex = -1;
			}
			return hasMore;
		}
		/// <summary>
		/// Sets the row index with no range check; the caller has to keep it within jr().
		/// </summary>
		public bool gC(int row) {
			rowIndex = row;
			return true;
		}
		/// <summary>
		/// The first batch is found under the request id read from the first reply's header. That
		/// batch is still in the map only because scrollable mode never removes batches. rowIndex
		/// -1 makes the next YC return row 0.
		/// </summary>
		public bool YT() {
			if (!scrollable) {
				return false;
			}
			MongoDBBatchCursor.Batch first = batches.X(string.Concat((object)requestId));
			current = first;
			cursorId = first.CursorId;
			rowIndex = -1;
			return true;
		}
		private void OpenCursor(MongoDBQueryOptions query) {
			vHM response = null;
			try {
				// When a command is set, it is sent and Filter and Projection are ignored.
				if (query.Command != null) {
					response = new vLc(connection).m(query.Database, query.Collection, query.Skip, query.Limit, query.Command);
				} else {
					response = new vLc(connection).y(query.Database, query.Collection, query.Skip, query.Limit, query.Filter, query.Projection);
				}
			} catch (System.Exception ex) {
				throw new yR((string)null, Ga.Ld(ex), ex);
			}
			vNX reply = vNX.E(response);
			// The request id is taken from the reply header, so YT can find the first batch under
			// the same key it was stored with.
			requestId = reply.L().t();
			q(response, reply);
			// Example: with a limit of 250 and 101 rows in the first reply, 149 rows remain. If
			// `settings.dtb` is 100, the next request asks for min(149, 100) = 100 rows.
			if (options.Limit != 0) {
				remaining -= reply.YQ();
			}
			MongoDBBatchCursor.Batch batch = new MongoDBBatchCursor.Batch();
			cursorId = reply.YV();
			if (!(cursorId == 0L || remaining <= 0 && 0 != options.Limit)) {
				int batchSize = settings.dtb;
				// With no limit, `remaining` stays at 0 and the request uses the full
				// `settings.dtb` size.
				if (remaining > 0) {
					batchSize = System.Math.Min(remaining, batchSize);
				}
				// The next batch is requested right away and only stored, so its reply can arrive
				// while the current rows are read. NextRequestId stays 0 when no more batches are
				// expected.
				batch.NextRequestId = connection.i();
				RequestBatch(batch.NextRequestId, cursorId, batchSize);
			}
			batch.Response = response;
			batch.Rows = new vHT();
			batch.RequestId = requestId;
			batch.CursorId = cursorId;
			batches.J(string.Concat((object)requestId), batch);
			vHI handler = handlerFactory.CreateHandler(batch.Rows);
			current = batch;
			q(response, handler, reply);
			// Drops the dispatcher's entry for this reply's request id once the handler has taken
			// the reply, so no further bytes are routed to it.
			dispatcher.Unregister(reply.L().t());
		}
		/// <summary>
		/// Sends the request for a batch and stores the Batch with null Rows and no cursor id. Its
		/// reply is only parsed by LoadBatch when the cursor reaches it.
		/// </summary>
		private void RequestBatch(int nextRequestId, long cursor, int batchSize) {
			vHM response = null;
			try {
				response = new vLc(connection).i(options.Database, options.Collection, batchSize, cursor, nextRequestId);
			} catch (System.Exception ex) {
				throw new yR((string)null, Ga.Ld(ex), ex);
			}
			MongoDBBatchCursor.Batch batch = new MongoDBBatchCursor.Batch();
			batch.Response = response;
			batch.Rows = null;
			batch.RequestId = nextRequestId;
			batches.J(string.Concat((object)nextRequestId), batch);
		}
		/// <summary>
		/// Parses a batch whose reply arrived earlier. It does the same limit accounting and
		/// read-ahead request as OpenCursor, then fills new rows through a fresh handler and makes
		/// the batch current.
		/// </summary>
		private void LoadBatch(MongoDBBatchCursor.Batch batch) {
			vNX reply = vNX.E(batch.Response);
			// At a `dtc` setting of 3 or above, the header values, cursor id and row count of each
			// reply are passed to `connection.uI`.
			if (connection.U().dtc >= 3) {
				connection.uI(reply.L().q(), reply.L().t(), reply.YV(), reply.YQ());
			}
			if (options.Limit != 0) {
				remaining -= reply.YQ();
			}
			cursorId = reply.YV();
			if (!(cursorId == 0L || remaining <= 0 && 0 != options.Limit)) {
				int batchSize = settings.dtb;
				if (remaining > 0) {
					batchSize = System.Math.Min(remaining, batchSize);
				}
				batch.NextRequestId = connection.i();
				RequestBatch(batch.NextRequestId, cursorId, batchSize);
			}
			batch.Rows = new vHT();
			batch.CursorId = cursorId;
			vHI handler = handlerFactory.CreateHandler(batch.Rows);
			q(batch.Response, handler, reply);
			current = batch;
			dispatcher.Unregister(reply.L().t());
		}
		/// <summary>
		/// One round trip: the raw reply, its rows (null until loaded), its own request id, the
		/// cursor id it returned, and the request id of the batch after it.
		/// </summary>
		private sealed class Batch {
			public vHM Response;
			public vHD Rows;
			public int RequestId;
			public long CursorId;
			public int NextRequestId;
			public Batch() {
			}
		}
	}
	/// <summary>
	/// Query settings for one cursor. Skip, Limit, Command, Filter and Projection can be changed
	/// after construction. Filter and Projection start as empty arrays and are used only when
	/// Command is null.
	/// </summary>
	internal sealed class MongoDBQueryOptions {
		public readonly string Database;
		public readonly string Collection;
		public readonly bool Flag;
		public readonly bool ExtraFlag;
		public int Skip;
		public int Limit;
		public vsH Command;
		public readonly int Version;
		public byte[] Filter = new byte[0];
		public byte[] Projection = new byte[0];
		protected internal MongoDBQueryOptions(string database, string collection, bool flag) {
			Database = database;
			Collection = collection;
			Version = 1;
			Flag = flag;
			ExtraFlag = false;
			Skip = 0;
			Limit = 0;
		}
		protected internal MongoDBQueryOptions(string database, string collection, bool flag, bool extraFlag) {
			Database = database;
			Collection = collection;
			Version = 1;
			Flag = flag;
			ExtraFlag = extraFlag;
			Skip = 0;
			Limit = 0;
		}
	}
	/// <summary>
	/// Rebuilds whole reply messages from a stream that can cut them anywhere. Each message starts
	/// with a 16-byte header whose `J()` is the full length, header included, and whose `t()` is
	/// the request id. A response must be registered under that id before its bytes arrive, and
	/// header bytes that arrive incomplete are kept in `pendingBuffer`.
	/// </summary>
	internal class ResponseDispatcher : vNc {
		private int remainingBytes;
		private jsG<string, vHM> pendingResponses = new jsG<string, vHM>();
		private MessageHeader header = null;
		private vkI pendingBuffer = new vkI();
		private vHM currentResponse = null;
		public ResponseDispatcher() {
			ResetHeader();
		}
		public void Register(int requestId, vHM response) {
			pendingResponses.J(string.Concat((object)requestId), response);
		}
		public void Unregister(int requestId) {
			pendingResponses.q(string.Concat((object)requestId));
		}
		/// <summary>
		/// Returns the number of bytes used from the buffer. Example: a 100-byte message arrives as
		/// 60 bytes; the header takes 16, leaving 84 to read and 44 bytes in the buffer, and all 60
		/// are used. The next 50 bytes finish the message with 40 bytes, and the last 10 are then
		/// buffered as an incomplete header.
		/// </summary>
		private int ProcessChunk(byte[] buffer, int offset, int count) {
			int consumed = 0;
			if (null == header) {
				// Fewer than 16 bytes cannot form a header, so they are kept for the next call.
				// Returning 0 stops the loop in HK.
				if (count < 16) {
					pendingBuffer.L(buffer, offset, count);
					return consumed;
				}
				header = vTM.y(buffer, offset);
				// A reply whose request id was never registered, or was already removed, throws
				// instead of being dropped.
				if (!pendingResponses.ContainsKey((object)string.Concat((object)header.t()))) {
					object[] args = new object[1];
					args[0] = header.t();
					throw vTO.G("ResponseDispatcher", "Unable to find the requestID {0}.", args);
				}
				currentResponse = pendingResponses.X(string.Concat((object)header.t()));
				// The response gets its total length before any bytes are added, then gets the
				// header bytes themselves.
				currentResponse.m(header.J());
				byte[] headerBytes = new byte[16];
				vvb.q(buffer, offset, headerBytes, 0, headerBytes.Length);
				currentResponse.NB(headerBytes, 0, headerBytes.Length);
				remainingBytes = header.J() - headerBytes.Length;
				consumed += headerBytes.Length;
				offset += headerBytes.Length;
				count -= headerBytes.Length;
			}
			if (remainingBytes <= count) {
				byte[] body = new byte[remainingBytes];
				vvb.q(buffer, offset, body, 0, remainingBytes);
				currentResponse.NB(body, 0, body.Length);
				consumed += body.Length;
				ResetHeader();
			} else if (0 == offset) {
				currentResponse.NB(buffer, 0, count);
				remainingBytes -= count;
				consumed += count;
			} else {
				byte[] part = new byte[count];
				vvb.q(buffer, offset, part, 0, part.Length);
				currentResponse.NB(part, 0, part.Length);
				remainingBytes -= part.Length;
				consumed += part.Length;
			}
			return consumed;
		}
		/// <summary>
		/// Puts any buffered partial header in front of the new bytes and works from the start of
		/// the joined array. The loop ends when the chunk is used up or ProcessChunk uses nothing.
		/// The method always returns true.
		/// </summary>
		public bool HK(byte[] buffer, int offset, int count) {
			byte[] data;
			if (pendingBuffer.W() > 0L) {
				pendingBuffer.L(buffer, offset, count);
				data = pendingBuffer.c();
				offset = 0;
				count = data.Length;
				pendingBuffer.t();
			} else {
				data = buffer;
			}
			int consumed;
			while ((consumed = ProcessChunk(data, offset, count)) > 0) {
				offset += consumed;
				count -= consumed;
				if (count == 0) {
					break;
				}
			}
			return true;
		}
		/// <summary>
		/// Clears the header so that the next bytes are read as a new message header.
		/// </summary>
		private void ResetHeader() {
			header = null;
			remainingBytes = 0;
		}
	}
	/// <summary>
	/// The cursor calls CreateHandler once per batch, giving it that batch's new row store, so each
	/// batch gets its own handler.
	/// </summary>
	internal abstract class RowHandlerFactory {
		protected internal vTL Settings;
		internal abstract vHI CreateHandler(vHD rows);
		protected RowHandlerFactory() {
		}
	}
	/// <summary>
	/// One `vsc` context is made per factory and shared by every handler it creates, and so by
	/// every batch of the cursor.
	/// </summary>
	internal sealed class SingleColumnHandlerFactory : RowHandlerFactory {
		private readonly vNy column;
		private readonly vsc context;
		protected internal SingleColumnHandlerFactory(vTL settings, vNy column) {
			Settings = settings;
			this.column = column;
			context = new vsc();
		}
		internal override vHI CreateHandler(vHD rows) {
			return new vHy(Settings, rows, column, context);
		}
	}
	internal sealed class ColumnListHandlerFactory : RowHandlerFactory {
		private readonly vNy[] columns;
		protected internal ColumnListHandlerFactory(vTL settings, vNy[] columns) {
			Settings = settings;
			this.columns = columns;
		}
		internal override vHI CreateHandler(vHD rows) {
			return new DocumentRowHandler(Settings, rows, columns);
		}
	}
	/// <summary>
	/// The constructor that takes a table uses `table.C` as the root column. CreateHandler makes a
	/// vRN only when a table is set and `table.m()` is true, and a vRc in every other case.
	/// </summary>
	internal sealed class NestedHandlerFactory : RowHandlerFactory {
		private readonly vNy rootColumn;
		private readonly vNy[] columns;
		private readonly vNy[] childColumns;
		private readonly vRT table;
		private NestedHandlerFactory(vTL settings, vRT table, vNy rootColumn, vNy[] columns, vNy[] childColumns) {
			this.table = table;
			Settings = settings;
			this.rootColumn = rootColumn;
			this.columns = columns;
			this.childColumns = childColumns;
		}
		public NestedHandlerFactory(vTL settings, vNy rootColumn, vNy[] columns, vNy[] childColumns) : this(settings, (vRT)null, rootColumn, columns, childColumns) {
		}
		public NestedHandlerFactory(vTL settings, vRT table, vNy[] columns, vNy[] childColumns) : this(settings, table, table.C, columns, childColumns) {
		}
		internal override vHI CreateHandler(vHD rows) {
			if (table != null && table.m()) {
				return new vRN(Settings, rows, rootColumn, columns, childColumns);
			}
			return new vRc(Settings, rows, rootColumn, columns, childColumns);
		}
	}
	internal sealed class RawHandlerFactory : RowHandlerFactory {
		public RawHandlerFactory(vTL settings) {
			Settings = settings;
		}
		internal override vHI CreateHandler(vHD rows) {
			return new vHb(Settings, rows);
		}
	}
	/// <summary>
	/// Replaces a column expression with a field-path expression when the column has an
	/// "other:bsonpath" property. The new expression keeps the original `sN()` or else `X()`, and
	/// is linked back to the column through a PTu. It also gives tables the default catalog and
	/// schema.
	/// </summary>
	internal sealed class BsonPathRewriter : uQ {
		private readonly string catalog;
		private readonly string schema;
		private readonly FH columns;
		public BsonPathRewriter(FH columns, string catalog, string schema) {
			this.catalog = catalog;
			this.columns = columns;
			this.schema = schema;
		}
		protected override PTG wB(PTG expression) {
			// PLb and PNs expressions go to the base rewriter before any column lookup.
			if ((object)expression is PLb) {
				return base.wB(expression);
			}
			if ((object)expression is PNs) {
				return base.wB(expression);
			}
			jWj column = columns.G(expression.U());
			if (column.TQ("other:bsonpath") == null) {
				return base.wB(expression);
			}
			string bsonPath = column.TQ("other:bsonpath");
			string fieldPath = ToFieldPath(bsonPath);
			PTG replacement;
			if (expression.sN() != null) {
				replacement = new PLX(fieldPath, expression.sN());
			} else {
				replacement = new PLX(fieldPath, expression.X());
			}
			PTu columnReference = new PTu(column);
			replacement.G(columnReference);
			return replacement;
		}
		/// <summary>
		/// Tables are left as they are inside an Execute statement. Otherwise the schema falls back
		/// to this rewriter's when the table has none, and the catalog is always replaced with this
		/// one.
		/// </summary>
		protected override PcF wB(PcF table) {
			Pcv statement = bas.D();
			if (statement != null && statement.H == PMQ.Execute) {
				return table;
			}
			return new PcF(table.k(), table.c() != null ? table.c() : schema, catalog, table.D());
		}
		/// <summary>
		/// Splits on '.', drops "$" segments and joins the rest with dots, so "$.address.city"
		/// becomes "address.city". If the split throws, the result is an empty string.
		/// </summary>
		private static string ToFieldPath(string bsonPath) {
			object[] parts = new object[0];
			try {
				parts = Ga.wY(bsonPath, '.');
			} catch (System.Exception) {
			}
			vkk builder = new vkk();
			for (int i = 0; i < parts.Length; i++) {
				object part = parts[i];
				if (part.Equals((object)"$")) {
					continue;
				}
				if (builder.f() > 0) {
					builder.PV(".");
				}
				builder.PV(part);
			}
			return builder.ToString();
		}
	}
	internal sealed class CollectionRowSource : vHu {
		private readonly PTk<PTG> columns;
		private readonly vHR connection;
		private readonly string database;
		private readonly string collection;
		private vHv result;
		public CollectionRowSource(vHR connection, string database, string collection) : this(connection, database, collection, new PTk<PTG>()) {
		}
		public CollectionRowSource(vHR connection, string database, string collection, PTk<PTG> columns) {
			this.connection = connection;
			this.columns = columns;
			this.database = database;
			this.collection = collection;
		}
		/// <summary>
		/// The first call turns the column list into query parts with vMy and runs the query with
		/// skip and limit 0. Later calls return true while the current result has a document. When
		/// it has none and `k()` is false, the next part is fetched with the token from `c()`. YI
		/// is valid only after this returned true.
		/// </summary>
		public bool Yd() {
			if (result == null) {
				Pcc select = new Pcc((Hs)null);
				select.TC(columns);
				vMy builder = new vMy(null, connection.U(), new vkk());
				builder.ge(select);
				result = new vLc(connection).U(database, collection, builder.Yu(), builder.Yw(), 0, 0);
			}
			if (result.D()) {
				return true;
			}
			if (result.k()) {
				return false;
			}
			result = new vLc(connection).W(database, collection, 0, result.c());
			return result.D();
		}
		public vsD YI() {
			return result.o();
		}
	}
	/// <summary>
	/// Call Parse before GetCommand; until then GetCommand returns null.
	/// </summary>
	internal sealed class ShellCmdParser {
		private readonly string commandText;
		private vvH tokenizer;
		private ShellCommand command;
		public ShellCmdParser(string commandText) {
			this.commandText = commandText;
		}
		private bool HasMoreTokens() {
			return tokenizer.gC();
		}
		public void Parse() {
			// Text from the last ".json()" onward is cut off before tokenizing, and only the flag
			// records that it was there.
			int jsonIndex = commandText.LastIndexOf(".json()");
			bool isJson = false;
			if (jsonIndex != -1) {
				tokenizer = new vvH(vkW.o(commandText, 0, jsonIndex), ".");
				isJson = true;
			} else {
				tokenizer = new vvH(commandText, ".");
			}
			if (!(HasMoreTokens() && Ga.uB("db", tokenizer.p()))) {
				throw new yR("ShellCmdParser", "The command must start with the 'db' keyword.");
			}
			Psk<string> collectionPath = new Psk<string>();
			vkk findCallBuilder = new vkk();
			// Tokens before the find( token form the collection path, so "db.sales.orders.find()"
			// gives ["sales", "orders"]. Dots inside the arguments also split tokens, so tokens
			// after find( are joined again with dots: find({"a and b":1}) become find({"a.b":1}).
			while (HasMoreTokens()) {
				string token = tokenizer.p();
				if (token.StartsWith("find(")) {
					findCallBuilder.PV(token);
					if (token.EndsWith(")")) {
						break;
					}
				} else if (findCallBuilder.f() > 0) {
					findCallBuilder.PV(".").PV(token);
				} else {
					collectionPath.Add(token);
				}
			}
			if (tokenizer.m() || findCallBuilder.f() == 0) {
				throw new yR("ShellCmdParser", "Only the find command is currently supported.");
			}
			string findCall = findCallBuilder.ToString();
			if (!findCall.EndsWith(")")) {
				string[] args = new string[1];
				args[0] = findCall;
				throw new yR("ShellCmdParser", Ga.Nj("The command '{0}' is missing closing symbol ')'.", args));
			}
			// The arguments are the text between the first '(' and the final ')', so find({"x":1})
			// gives {"x":1}.
			command = new FindCommand(collectionPath, vkW.o(findCall, findCall.IndexOf("(") + 1, findCall.Length - 1), isJson);
		}
		public ShellCommand GetCommand() {
			return command;
		}
		/// <summary>
		/// Splits on commas that are outside any braces: "{a:1,b:2},{a:1}" gives ["{a:1,b:2}",
		/// "{a:1}"]. Square brackets do not count as nesting. Null input gives an empty array, and
		/// an empty final part is dropped.
		/// </summary>
		public static string[] SplitArguments(string arguments) {
			int depth = 0;
			Psk<string> parts = new Psk<string>();
			vkk currentPart = new vkk();
			for (int i = 0; arguments != null && i < arguments.Length; i++) {
				char c = arguments[i];
				if (c == '{') {
					depth++;
				}
				if (c == '}') {
					depth--;
				}
				if (',' == c && 0 == depth) {
					parts.Add(currentPart.ToString());
					currentPart.D(0);
				} else {
					currentPart.PV(c);
				}
			}
			if (currentPart.f() > 0) {
				parts.Add(currentPart.ToString());
			}
			return parts.a(typeof(string));
		}
	}
	internal abstract class ShellCommand {
		protected internal Psk<string> collectionPath;
		protected internal ShellCommand(Psk<string> collectionPath) {
			this.collectionPath = collectionPath;
		}
		public Psk<string> GetCollectionPath() {
			return collectionPath;
		}
	}
	internal sealed class FindCommand : ShellCommand {
		private string filter;
		private string projection;
		private bool isJson;
		/// <summary>
		/// Both parts default to "{}". The first argument is the filter, the second the projection,
		/// and any further arguments are ignored.
		/// </summary>
		public FindCommand(Psk<string> collectionPath, string arguments, bool isJson) : base(collectionPath) {
			filter = "{}";
			projection = "{}";
			this.isJson = isJson;
			string[] parts = ShellCmdParser.SplitArguments(arguments);
			if (parts != null) {
				if (parts.Length > 1) {
					filter = parts[0];
					projection = parts[1];
				} else if (parts.Length > 0) {
					filter = parts[0];
				}
			}
		}
		public FindCommand(Psk<string> collectionPath, string filter, string projection) : base(collectionPath) {
			this.filter = filter;
			this.projection = projection;
		}
		public string GetFilter() {
			return filter;
		}
		public string GetProjection() {
			return projection;
		}
		/// <summary>
		/// Reads a flat projection such as {name:1, _id:0} into fields in order. A name starts at
		/// its first non-space character, and quotes are dropped except that "" keeps one. The
		/// first digit of a value decides: 0 excludes and any other digit includes. The character
		/// right after that digit must be ',' or '}', or an ArgumentException is thrown.
		/// </summary>
		public Psk<ProjectionField> ParseProjection() {
			int last = projection.Length - 1;
			const int expectOpen = 1;
			const int readName = 2;
			const int readValue = 3;
			const int endField = 4;
			const int closed = 5;
			int state = expectOpen;
			ProjectionField field = null;
			Psk<ProjectionField> fields = new Psk<ProjectionField>();
			for (int position = 0; position <= last; position++) {
				char c = projection[position];
				if (state == expectOpen) {
					if (c == '{') {
						state = readName;
					}
				} else if (state == readName) {
					if (c == ':') {
						state = readValue;
					} else if (c == ',') {
						state = endField;
						// Stepping back lets the comma be read again in the end-of-field state, so
						// a name with no value is added and stays included.
						position--;
					} else if (c == '}') {
						state = closed;
					} else {
						if (field == null && !char.IsWhiteSpace(c)) {
							field = new ProjectionField();
						}
						if (field != null) {
							if (c == '"') {
								if (position + 1 <= last && projection[position + 1] == '"') {
									field.Name = string.Concat((object)field.Name, (object)c);
								}
							} else {
								field.Name = string.Concat((object)field.Name, (object)c);
							}
						}
					}
				} else if (state == readValue) {
					if (char.IsDigit(c)) {
						if (c == '0') {
							field.Include = false;
						}
						state = endField;
					}
				} else if (state == endField) {
					vNW.o<ProjectionField>(field, "field");
					fields.Add(field);
					field = null;
					if (c == ',') {
						state = readName;
					} else if (c == '}') {
						state = closed;
					} else {
						string[] args = new string[1];
						args[0] = projection;
						throw new System.ArgumentException(Ga.Nj("Invalid projection '{0}'.", args));
					}
				}
			}
			return fields;
		}
		public bool IsJson() {
			return isJson;
		}
	}
	internal sealed class ProjectionField {
		internal string Name = "";
		internal bool Include = true;
		public ProjectionField() {
		}
	}
	internal sealed class ShellCommandSchemaReader : vMv {
		protected internal ShellCommandSchemaReader(vHR connection, string name, ShellCommand command) : base(connection, name) {
		}
		protected internal override jWj[] Te(string table, string collection) {
			return new jWj[0];
		}
		protected internal override jWj[] TK(string table, object command) {
			if (!(command is FindCommand)) {
				return new jWc[0];
			}
			FindCommand find = (FindCommand)command;
			vMv reader;
			// A collection path of more than one segment is read with vRM, and a single segment
			// with vMk. Then `drh` is copied over when it is set.
			if (find.GetCollectionPath().Ar() > 1) {
				reader = new vRM(dre, drf);
			} else {
				reader = new vMk(dre, drf);
			}
			if (drh != null) {
				reader.L(drh);
			}
			string collection = Ga.wO(q.N, find.GetCollectionPath().a(typeof(string)));
			jWj[] allColumns = reader.Te(table, collection);
			Psk<ProjectionField> fields = find.ParseProjection();
			jWj[] selected = null;
			// An empty projection selects every column; otherwise a column is kept when the first
			// field matching its name includes it, or, when no field includes any column, when no
			// field excludes it. The kept columns get new ordinals from zero.
			if (fields.Ar() == 0) {
				selected = allColumns;
			} else {
				FH selectedList = new FH();
				int ordinal = 0;
				for (int i = 0; i < allColumns.Length; i++) {
					jWj column = allColumns[i];
					jWj match = null;
					bool excluded = false;
					bool anyIncluded = false;
					vvc<ProjectionField> enumerator = fields.c();
					try {
						while (enumerator.MoveNext()) {
							ProjectionField field = enumerator.Current;
							if (field.Include) {
								anyIncluded = true;
							}
							if (match == null && !excluded &&
								(Ga.uQ(column.a(), field.Name) || Ga.WW(column.a(), field.Name, false))) {
								if (field.Include) {
									match = column;
								} else {
									excluded = true;
								}
							}
						}
					} finally {
						if (enumerator != null) {
							((System.IDisposable)enumerator).Dispose();
						}
					}
					if (match == null && !excluded && !anyIncluded) {
						match = column;
					}
					if (match != null) {
						selectedList.i(new jWj(ordinal++, match));
					}
				}
				selected = selectedList.c();
			}
			return jWM.v(selected);
		}
	}
	/// <summary>
	/// Gives reply bytes to a vsG parser that calls back into this handler. Only OY does any work:
	/// it turns the parser's latest document into one row holding a value for each column.
	/// </summary>
	internal sealed class DocumentRowHandler : vHI, vsX {
		private readonly vsG parser;
		private readonly vNy[] columns;
		public DocumentRowHandler(vTL settings, vHD rows, vNy[] columns) : base(settings, rows) {
			parser = new vsG((vsX)this);
			this.columns = columns;
		}
		public override void NV(byte[] buffer, int offset, int count) {
			parser.X(buffer, offset, count);
		}
		public void Og(string name) {
		}
		/// <summary>
		/// Does nothing unless the name is null. Then it takes the last parsed document, fills one
		/// value per column with vNP.G, and adds the row with `M.gM`. Finally it calls `E()` on the
		/// document and removes it from the parser's list, so that list does not grow across rows.
		/// </summary>
		public void OY(string name) {
			if (name != null) {
				return;
			}
			int count = parser.L().Ar();
			vsD document = parser.L().xg(count - 1);
			object[] values = new object[columns.Length];
			for (int i = 0; i < columns.Length; i++) {
				vNP.G(values, document, columns[i], k.q, k.G, k.dtt);
			}
			this.M.gM(values);
			document.E();
			parser.L().Remove(document);
		}
		public void xl(int index, string name) {
		}
		public void xQ(string name, int index) {
		}
		public void Ol(long value) {
		}
		public void OQ(int value) {
		}
		public void OV(System.Nullable<decimal> value) {
		}
		public void OB(System.Nullable<double> value) {
		}
		public void OZ(bool value) {
		}
	}
}
