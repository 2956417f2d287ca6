/*
 * Turns query requests into wire messages, sends them, and turns the replies into rows. vLc
 * compares the server version with vTZ.Y to pick how each request is framed. vLR then writes the
 * header and BSON body, and vLQ registers a reply slot and sends the finished buffer. A reply
 * comes back either as a status-checked set of documents or as a reply handle, which vLL wraps as
 * a forward-only row source. vLM parses each batch, checks its status fields and flattens
 * documents or arrays into rows, while vLa and vLF build the query plans that use these paths.
 */
using System;

namespace dgp230B
{
	class vLM : vHI, vsX
	{

		/// <summary>
		/// Path to the batch array, tried first; fallbackBatchPath is used only when the cursor
		/// reply has nothing at this path.
		/// </summary>
		private static readonly vNy primaryBatchPath;

		private static readonly vNy fallbackBatchPath;

		/// <summary>
		/// Paths built from the keys below and read by position: 0 ok, 1 code, 2 errmsg, 3
		/// cursor.ns, 4 cursor.id, 5 $err.
		/// </summary>
		private static readonly vNy[] statusPaths;

		private readonly vsG documents;

		/// <summary>
		/// Set by OY to the last parsed document; f, D and S all read it, so they need OY(null) to
		/// have run first.
		/// </summary>
		private vsD cursor;

		/// <summary>
		/// Row counter that S creates when the first column is not $ROOT; it is reset to 0 for
		/// every document read through an array path.
		/// </summary>
		private vsD rowIndex = null;

		private vsD arrayIndex = null;

		private vsD itemIndex = null;

		static vLM()
		{
			primaryBatchPath = vNy.Tj(vMv.m, vMv.m);
			fallbackBatchPath = vNy.Tj(vMv.drd, vMv.drd);
			string[] keys = new string[]
			{
				"ok",
				"code",
				"errmsg",
				"cursor.ns",
				"cursor.id",
				"$err"
			};
			string[] values = new string[]
			{
				"ok",
				"code",
				"errmsg",
				"cursor.ns",
				"cursor.id",
				"$err"
			};
			statusPaths = vNy.TT(keys, values);
		}

		public vLM(vTL connection) : base(connection, null)
		{
			this.documents = new vsG((vsX)this);
			// Unless base.k.dtf is set, the array and item counters start at 0 under the names
			// base.k.At and base.k.AU. With dtf set they stay null unless W or c supply one.
			bool flag = base.k.dtf || this.arrayIndex != null;
			if (!flag)
			{
				this.arrayIndex = new vsD();
				this.arrayIndex.dpo = 16;
				this.arrayIndex.dpm = base.k.At;
				this.arrayIndex.dpn = 0;
			}
			flag = (base.k.dtf || this.itemIndex != null);
			if (!flag)
			{
				this.itemIndex = new vsD();
				this.itemIndex.dpo = 16;
				this.itemIndex.dpm = base.k.AU;
				this.itemIndex.dpn = 0;
			}
		}

		/// <summary>
		/// W and L, like c and i below, let callers swap or share the item and array counters, so
		/// numbering can carry over between handlers.
		/// </summary>
		public void W(vsD vsd)
		{
			this.itemIndex = vsd;
		}

		public vsD L()
		{
			vsD result = this.itemIndex;
			return result;
		}

		public void c(vsD vsd)
		{
			this.arrayIndex = vsd;
		}

		public vsD i()
		{
			vsD result = this.arrayIndex;
			return result;
		}

		/// <summary>
		/// Reads cursor.id from the cursor reply, passing both the reply and the field through
		/// vNW.o with their names before use.
		/// </summary>
		public long f()
		{
			vNW.o<vsD>(this.cursor, "cursor");
			long result = (long)vNW.o<vsD>(vNP.m(this.cursor, statusPaths[4]), "cursor.id").dpn;
			return result;
		}

		public string D()
		{
			vNW.o<vsD>(this.cursor, "cursor");
			string result = (string)vNW.o<vsD>(vNP.m(this.cursor, statusPaths[3]), "cursor.ns").dpn;
			return result;
		}

		/// <summary>
		/// Accepts a reply whose ok field is 1 or 1.0; the catch relies on vNW.i raising
		/// ArgumentException for any other value. The message comes from errmsg, else from $err,
		/// else is empty. For example, ok 0, code 13 and errmsg "unauthorized" give Error code:
		/// [13] - "unauthorized".
		/// </summary>
		private void CheckCursorStatus(vsD reply)
		{
			vsD status = vNW.o<vsD>(vNP.m(reply, statusPaths[0]), "cursor.ok");
			try
			{
				object dpn = status.dpn;
				string argumentName = "cursor.ok";
				object[] array = new object[2];
				array[0] = 1;
				array[1] = 1.0;
				vNW.i<object>(dpn, argumentName, array);
			}
			catch (ArgumentException)
			{
				object code = vNW.o<object>(vNP.m(reply, statusPaths[1]).dpn, "cursor.code");
				vsD message = vNP.m(reply, statusPaths[2]);
				bool flag = message == null;
				if (flag)
				{
					message = vNP.m(reply, statusPaths[5]);
				}
				string arg = (message != null) ? ((string)message.dpn) : "";
				throw vTO.G(null, "Error code: [{0}] - \"{1}\".", new object[]
				{
					code,
					arg
				});
			}
		}

		/// <summary>
		/// Appends raw reply bytes; the vsG created with this handler parses documents from them as
		/// they arrive.
		/// </summary>
		public override void NV(byte[] array, int off, int len)
		{
			this.documents.X(array, off, len);
		}

		public void Og(string text)
		{
		}

		/// <summary>
		/// A null text marks the end of the reply, and only then is the last parsed document taken
		/// as the cursor reply; non-null text changes nothing.
		/// </summary>
		public void OY(string text)
		{
			bool flag = text != null;
			if (!flag)
			{
				int count = this.documents.L().Ar();
				vsD last = this.documents.L().xg(count - 1);
				this.cursor = last;
			}
		}

		/// <summary>
		/// Plain rows: no key columns and no array path, so every batch document goes to ur.
		/// </summary>
		public void E(vNy[] columns, vHD requestState)
		{
			this.S(null, null, columns, requestState);
		}

		/// <summary>
		/// The status is checked first, so a failed reply throws before any row is emitted. The
		/// batch comes from the primary path or the fallback, and one of them must exist. Each
		/// document yields one row through ur when arrayPath is null, or one row per array leaf
		/// through U otherwise.
		/// </summary>
		public void S(vNy[] keyColumns, vNy arrayPath, vNy[] columns, vHD requestState)
		{
			this.CheckCursorStatus(this.cursor);
			vsD batch = vNP.m(this.cursor, primaryBatchPath);
			bool flag = batch == null;
			if (flag)
			{
				batch = vNP.m(this.cursor, fallbackBatchPath);
			}
			vNW.o<vsD>(batch, "cursor.nextBatch");
			// A first column of $ROOT means the whole document is returned, so no row counter is
			// made. Columns [a, b] create a fresh counter on each call, while [$ROOT] does not.
			flag = (columns != null && columns.Length > 0 && !"$ROOT".Equals(columns[0].c));
			if (flag)
			{
				this.rowIndex = new vsD();
				this.rowIndex.dpo = 16;
				this.rowIndex.dpm = base.k.Am;
				this.rowIndex.dpn = 0;
			}
			for (int i = 0; i < batch.v(); i++)
			{
				vsD document = batch.v(i);
				bool flag2 = arrayPath == null;
				if (flag2)
				{
					this.ur(document, i, requestState, columns);
				}
				else
				{
					vNW.o<vNy>(arrayPath, "arrayPath");
					flag2 = (this.rowIndex != null);
					if (flag2)
					{
						// Numbering restarts per document, so the leaves of the second document
						// count from 1 again.
						this.rowIndex.dpn = 0;
					}
					this.U(document, i, requestState, arrayPath, keyColumns, columns);
				}
			}
		}

		/// <summary>
		/// Fills one slot per column with vNP.G using the connection settings q, G and dtt, then
		/// hands the row to requestState. It is virtual so vLT can read from a sub-document
		/// instead.
		/// </summary>
		public virtual void ur(vsD document, int i, vHD requestState, vNy[] columns)
		{
			object[] row = new object[columns.Length];
			for (int j = 0; j < columns.Length; j++)
			{
				vNP.G(row, document, columns[j], base.k.q, base.k.G, base.k.dtt);
			}
			requestState.gM(row);
		}

		/// <summary>
		/// Builds a template row sized for the key columns plus the array columns and writes the
		/// key values once per document. Every child element is then matched against the first
		/// segment of arrayPath.
		/// </summary>
		public void U(vsD document, int i, vHD requestState, vNy arrayPath, vNy[] keyColumns, vNy[] columns)
		{
			object[] row = new object[keyColumns.Length + columns.Length];
			vNy[] keys = keyColumns;
			for (int j = 0; j < keys.Length; j++)
			{
				vNy column = keys[j];
				vNP.G(row, document, column, base.k.q, base.k.G, base.k.dtt);
			}
			for (int j = 0; j < document.v(); j++)
			{
				vsD arrayElement = document.v(j);
				this.ReadArray(arrayElement, i, requestState, arrayPath.a.xg(0), columns, row);
			}
		}

		/// <summary>
		/// Walks node along the path segments held in currentNode. A node whose name differs from
		/// the segment is skipped unless its parent has dpo 4; elements of such a parent are walked
		/// whatever their name.
		/// </summary>
		private void ReadArray(vsD node, int i, vHD requestState, vNy currentNode, vNy[] columns, object[] row)
		{
			bool nested = node.k != null && node.k.dpo == 4;
			bool flag = !currentNode.c.Equals(node.dpm) && !nested;
			if (!flag)
			{
				// When the segment has P set, node is the array whose entries become rows;
				// otherwise the walk descends to the next segment.
				bool p = currentNode.P;
				if (p)
				{
					vsD items = node;
					flag = (this.arrayIndex != null && !nested);
					if (flag)
					{
						// Only arrays reached directly count, not arrays nested in another. For
						// [[1,2],[3]], the outer array increments arrayIndex once and the two
						// inner ones do not.
						this.arrayIndex.dpn = (int)this.arrayIndex.dpn + 1;
					}
					for (int j = 0; j < items.v(); j++)
					{
						vsD item = items.v(j);
						// Entries with dpo 4 are walked again with the same segment, so every
						// level of nesting flattens into one stream of rows.
						bool flag2 = item.dpo == 4;
						if (flag2)
						{
							this.ReadArray(item, j, requestState, currentNode, columns, row);
						}
						else
						{
							// Each leaf gets its own copy of the template row, so key values stay
							// and each row only overwrites its own slots.
							object[] values = new object[row.Length];
							vvb.q(row, 0, values, 0, row.Length);
							flag2 = (this.rowIndex != null);
							if (flag2)
							{
								// rowIndex and itemIndex are incremented before being attached, so
								// the first leaf gets 1, while arrayIndex is attached as it
								// stands. For [x, y, z], rowIndex runs 1, 2, 3 and itemIndex
								// continues from its last value, since S never resets it.
								this.rowIndex.dpn = (int)this.rowIndex.dpn + 1;
								item.L(this.rowIndex);
							}
							flag2 = (this.arrayIndex != null);
							if (flag2)
							{
								item.L(this.arrayIndex);
							}
							flag2 = (this.itemIndex != null);
							if (flag2)
							{
								this.itemIndex.dpn = (int)this.itemIndex.dpn + 1;
								item.L(this.itemIndex);
							}
							// Items with dpo 3 are read column by column. For any other item, a
							// column whose first segment is named like a counter gets that
							// counter's value and every other column gets the item's own value.
							flag2 = (item.dpo == 3);
							if (flag2)
							{
								for (int k = 0; k < columns.Length; k++)
								{
									vNP.G(values, item, columns[k], base.k.q, base.k.G, base.k.dtt);
								}
							}
							else
							{
								foreach (vNy column in columns)
								{
									vNy first = column.a.xg(0);
									flag2 = first.c.Equals(base.k.Am);
									if (flag2)
									{
										values[column.y] = this.rowIndex.dpn;
									}
									else
									{
										flag2 = first.c.Equals(base.k.At);
										if (flag2)
										{
											values[column.y] = this.arrayIndex.dpn;
										}
										else
										{
											flag2 = first.c.Equals(base.k.AU);
											if (flag2)
											{
												values[column.y] = this.itemIndex.dpn;
											}
											else
											{
												values[column.y] = item.dpn;
											}
										}
									}
								}
							}
							requestState.gM(values);
						}
					}
				}
				else
				{
					// Not yet at the row-producing segment, so the walk goes one segment deeper.
					// For a dpo 3 node it descends into each element, and for a dpo 4 node into
					// the elements of each entry; other nodes produce nothing.
					vNy child = currentNode.a.xg(0);
					flag = (node.dpo == 3);
					if (flag)
					{
						for (int j = 0; j < node.v(); j++)
						{
							vsD element = node.v(j);
							this.ReadArray(element, i, requestState, child, columns, row);
						}
					}
					else
					{
						flag = (node.dpo == 4);
						if (flag)
						{
							for (int j = 0; j < node.v(); j++)
							{
								vsD inner = node.v(j);
								for (int k = 0; k < inner.v(); k++)
								{
									vsD element = inner.v(k);
									this.ReadArray(element, i, requestState, child, columns, row);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// These vsX callbacks are accepted and ignored; the handler uses only the byte stream and
		/// the end signal.
		/// </summary>
		public void xl(int ordinal, string tableName)
		{
		}

		public void xQ(string typeName, int count)
		{
		}

		public void Ol(long value)
		{
		}

		public void OQ(int value)
		{
		}

		public void OV(decimal? value)
		{
		}

		public void OB(double? value)
		{
		}

		public void OZ(bool value)
		{
		}
	}
	

	/// <summary>
	/// Reply set whose handler is always a vLT, whatever isCommand says.
	/// </summary>
	sealed class vLH : vLs
	{
		public vLH(vHR connection, vHM request) : base(connection, request)
		{
		}

		protected internal override vLM gs(bool isCommand)
		{
			vLM result = new vLT(this.dub);
			return result;
		}
	}

	/// <summary>
	/// Handler for replies whose row fields sit in a first child: ur reads the columns from
	/// document.v(0) rather than from the document itself.
	/// </summary>
	sealed class vLT : vLM
	{
		public vLT(vTL connection) : base(connection)
		{
		}

		public override void ur(vsD document, int i, vHD requestState, vNy[] columns)
		{
			document = document.v(0);
			base.ur(document, i, requestState, columns);
		}
	}

	/// <summary>
	/// Forward-only row reader over a vLs reply. It buffers one batch at a time in a vHT, with
	/// rowIndex pointing at the current row, and each exhausted batch is replaced by the next one
	/// from reply.L().
	/// </summary>
	sealed class vLL : vHX
	{
		/// <summary>
		/// Starts at -1 so the first successful YC moves to row 0.
		/// </summary>
		private int rowIndex = -1;

		private vHD rows = null;

		private readonly vLs reply;

		private readonly vNy[] columns;

		private vNy[] keyColumns;

		private vNy arrayPath;

		public vLL(vLs reply, vNy[] columns) : this(reply, null, null, columns)
		{
		}

		public vLL(vLs reply, vNy[] keyColumns, vNy arrayPath, vNy[] columns)
		{
			this.reply = reply;
			this.columns = columns;
			this.keyColumns = keyColumns;
			this.arrayPath = arrayPath;
		}

		/// <summary>
		/// Creates the buffer if needed and pulls a batch, reading it as array rows when arrayPath
		/// is set and as plain rows otherwise. Any failure is rethrown as yR with a message from
		/// Ga.Ld and the original as inner exception.
		/// </summary>
		private void Load()
		{
			bool flag = this.rows == null;
			if (flag)
			{
				this.rows = new vHT();
			}
			try
			{
				this.reply.L();
				flag = (this.arrayPath != null);
				if (flag)
				{
					this.reply.G(this.rows, this.keyColumns, this.arrayPath, this.columns);
				}
				else
				{
					this.reply.f(this.rows, this.columns);
				}
			}
			catch (Exception innerException)
			{
				throw new yR((string)null, Ga.Ld(innerException), innerException);
			}
		}

		/// <summary>
		/// Loads on the first call, then steps through the buffered rows. When the buffer is used
		/// up it asks reply.L() for another batch, clears the buffer and refills it. It returns
		/// false when no batch remains or the new batch is empty; a 2-row batch gives true, true,
		/// then a refetch.
		/// </summary>
		public bool YC()
		{
			bool result;
			bool flag = this.rows == null;
			if (flag)
			{
				this.Load();
			}
			flag = (this.rowIndex + 1 < this.rows.YA());
			if (flag)
			{
				this.rowIndex++;
				result = true;
			}
			else
			{
				try
				{
					bool flag2 = this.reply.L();
					if (flag2)
					{
						this.rows.Ys();
						flag2 = (this.arrayPath != null);
						if (flag2)
						{
							this.reply.G(this.rows, this.keyColumns, this.arrayPath, this.columns);
						}
						else
						{
							this.reply.f(this.rows, this.columns);
						}
						flag2 = (this.rows.YA() == 0);
						if (flag2)
						{
							result = false;
							return result;
						}
						this.rowIndex = 0;
						result = true;
						return result;
					}
				}
				catch (Exception innerException)
				{
					throw new yR((string)null, Ga.Ld(innerException), innerException);
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Reads column i of the current row, so it is only meaningful after YC returned true.
		/// </summary>
		public object gH(int i)
		{
			object result = this.rows.gj(this.rowIndex)[i];
			return result;
		}

		/// <summary>
		/// Counts the rows of the current batch only, loading the first batch if needed.
		/// </summary>
		public int YM()
		{
			bool flag = this.rows == null;
			if (flag)
			{
				this.Load();
			}
			int result = this.rows.YA();
			return result;
		}

		/// <summary>
		/// Drops the buffered rows; the next YC or YM loads again through Load.
		/// </summary>
		public void Yj()
		{
			bool flag = this.rows != null;
			if (flag)
			{
				this.rows.Ys();
				this.rows = null;
			}
		}

		/// <summary>
		/// Yx, gC and YT all return false.
		/// </summary>
		public bool Yx()
		{
			bool result = false;
			return result;
		}

		public bool gC(int i)
		{
			return false;
		}

		public bool YT()
		{
			bool result = false;
			return result;
		}
	}

	/// <summary>
	/// Builds and sends requests over one connection, with options taken from connection.U() once.
	/// Each method makes a fresh vLR, so requests never share a buffer.
	/// </summary>
	sealed class vLc
	{
		private readonly vTL options;

		private readonly vHR connection;

		public vLc(vHR connection)
		{
			this.options = connection.U();
			this.connection = connection;
		}

		/// <summary>
		/// a, m and y send a query through Send and return the reply handle unread. a passes vMW.a
		/// as field selector, and m sends a prebuilt BSON query with empty byte arrays.
		/// </summary>
		public vHM a(string dbName, string collectionName, int numberToSkip, int numberToReturn, byte[] query)
		{
			vHM result = this.Send(dbName, collectionName, numberToSkip, numberToReturn, query, vMW.a, null);
			return result;
		}

		public vHM m(string dbName, string collectionName, int numberToSkip, int numberToReturn, vsH query)
		{
			vHM result = this.Send(dbName, collectionName, numberToSkip, numberToReturn, new byte[0], new byte[0], query);
			return result;
		}

		public vHM y(string dbName, string collectionName, int numberToSkip, int numberToReturn, byte[] query, byte[] fieldsSelector)
		{
			vHM result = this.Send(dbName, collectionName, numberToSkip, numberToReturn, query, fieldsSelector, null);
			return result;
		}

		/// <summary>
		/// Asks an open cursor for more and returns the status-checked documents. Servers below
		/// vTZ.Y get legacy query framing through n and newer ones message framing through t. The
		/// getMore body comes after the header, so y sees which framing was chosen.
		/// </summary>
		public vsG o(string dbName, string collectionName, long cursorID)
		{
			vLR request = new vLR(this.options);
			bool flag = this.options.k.m(vTZ.Y) < 0;
			vsG result;
			if (flag)
			{
				request.n(dbName);
			}
			else
			{
				request.t();
			}
			request.y(dbName, collectionName, cursorID);
			request.L();
			result = this.CheckStatus(new vLQ(this.connection).D(request));
			return result;
		}

		/// <summary>
		/// Same getMore request as o, but the reply is returned unread so the caller can stream it.
		/// </summary>
		public vHM U(string dbName, string collectionName, long cursorID)
		{
			vLR request = new vLR(this.options);
			bool flag = this.options.k.m(vTZ.Y) < 0;
			vHM result;
			if (flag)
			{
				request.n(dbName);
			}
			else
			{
				request.t();
			}
			request.y(dbName, collectionName, cursorID);
			request.L();
			result = new vLQ(this.connection).t(request);
			return result;
		}

		/// <summary>
		/// Sends a named command, reads all reply documents and throws if the first one reports
		/// failure.
		/// </summary>
		public vsG U(string command, params object[] args)
		{
			vLR request = new vLR(this.options);
			this.WriteCommand(request, command, args);
			vsG result = this.CheckStatus(new vLQ(this.connection).D(request));
			return result;
		}

		/// <summary>
		/// Same command path, but it returns a row reader with the given columns over the unread
		/// reply.
		/// </summary>
		public vLL h(string command, vNy[] columns, params object[] args)
		{
			vLR request = new vLR(this.options);
			this.WriteCommand(request, command, args);
			vLL result = new vLL(new vLs(this.connection, new vLQ(this.connection).t(request)), columns);
			return result;
		}

		/// <summary>
		/// Sends the selector as a command; servers below vTZ.Y receive it as a legacy query with
		/// vMW.a as field selector.
		/// </summary>
		public vsG L(string dbName, vMW selector)
		{
			vLR request = new vLR(this.options);
			bool flag = this.options.k.m(vTZ.Y) < 0;
			vsG result;
			if (flag)
			{
				request.n(dbName);
				request.E(selector.Yu(), vMW.a);
			}
			else
			{
				request.t();
				request.U(selector.Yu());
			}
			request.L();
			result = this.CheckStatus(new vLQ(this.connection).D(request));
			return result;
		}

		public vLL L(string dbName, vMW selector, vNy[] columns)
		{
			vLR request = new vLR(this.options);
			bool flag = this.options.k.m(vTZ.Y) < 0;
			vLL result;
			if (flag)
			{
				request.n(dbName);
				request.E(selector.Yu(), vMW.a);
			}
			else
			{
				request.t();
				request.U(selector.Yu());
			}
			request.L();
			result = new vLL(new vLs(this.connection, new vLQ(this.connection).t(request)), columns);
			return result;
		}

		/// <summary>
		/// Legacy-framed query with no version check; the reply is read fully and status-checked.
		/// </summary>
		public vsG g(string dbName, string collectionName, byte[] query, byte[] fieldsSelector, int numberToSkip, int numberToReturn)
		{
			vLR request = new vLR(this.options);
			request.q(dbName, collectionName, numberToSkip, numberToReturn);
			request.E(query, fieldsSelector);
			request.L();
			vsG result = this.CheckStatus(new vLQ(this.connection).D(request));
			return result;
		}

		/// <summary>
		/// Same request as g, but the reply goes into a vHv with no status check.
		/// </summary>
		public vHv U(string dbName, string collectionName, byte[] query, byte[] fieldsSelector, int numberToSkip, int numberToReturn)
		{
			vLR request = new vLR(this.options);
			request.q(dbName, collectionName, numberToSkip, numberToReturn);
			request.E(query, fieldsSelector);
			request.L();
			vHv result = new vLQ(this.connection).c(request);
			return result;
		}

		/// <summary>
		/// W and i send the legacy get-more message; i takes the request id from the caller instead
		/// of from the connection.
		/// </summary>
		public vHv W(string dbName, string collectionName, int numberToReturn, long cursorID)
		{
			vLR request = new vLR(this.options);
			request.t(dbName, collectionName, numberToReturn, cursorID);
			request.L();
			vHv result = new vLQ(this.connection).c(request);
			return result;
		}

		public vHM i(string dbName, string collectionName, int numberToReturn, long cursorID, int requestId)
		{
			vLR request = new vLR(this.options);
			request.t(dbName, collectionName, numberToReturn, cursorID);
			request.L();
			vHM result = new vLQ(this.connection).t(request, requestId);
			return result;
		}

		private vHM Send(string dbName, string collectionName, int numberToSkip, int numberToReturn, byte[] query, byte[] fieldsSelector, vsH vsh)
		{
			vLR request = new vLR(this.options);
			this.WriteQuery(dbName, collectionName, numberToSkip, numberToReturn, query, fieldsSelector, vsh, request);
			vHM result = new vLQ(this.connection).t(request);
			return result;
		}

		/// <summary>
		/// Writes the header and body into rw according to the server version; a vsH query takes
		/// precedence over the byte arrays. It ends with rw.L so the buffer is ready to send.
		/// </summary>
		private void WriteQuery(string dbName, string collectionName, int numberToSkip, int numberToReturn, byte[] query, byte[] fieldsSelector, vsH vsh, vLR rw)
		{
			bool flag = this.options.k.m(vTZ.Y) < 0;
			if (flag)
			{
				rw.q(dbName, collectionName, numberToSkip, numberToReturn);
				flag = (vsh != null);
				if (flag)
				{
					rw.t(vsh);
				}
				else
				{
					rw.E(query, fieldsSelector);
				}
			}
			else
			{
				rw.t();
				flag = (vsh != null);
				if (flag)
				{
					rw.S(vsh);
				}
				else
				{
					rw.U(query);
				}
			}
			rw.L();
		}

		/// <summary>
		/// Servers below vTZ.Y need the database in args[0] to frame the command. Argument counts
		/// are checked with vNW.S before use, and an unknown command throws PXF before anything is
		/// sent.
		/// </summary>
		private void WriteCommand(vLR request, string command, params object[] args)
		{
			bool flag = this.options.k.m(vTZ.Y) >= 0;
			bool flag2 = !flag;
			if (flag2)
			{
				vNW.S<bool>(args.Length > 0, true, "args.length>0");
				request.n((string)args[0]);
			}
			else
			{
				request.t();
			}
			flag2 = Ga.uQ(command, "hello");
			if (flag2)
			{
				request.J();
			}
			else
			{
				flag2 = Ga.uQ(command, "count");
				if (flag2)
				{
					vNW.S<int>(args.Length, 2, "args.length");
					request.L((string)args[0], (string)args[1]);
				}
				else
				{
					flag2 = Ga.uQ(command, "listCollections");
					if (flag2)
					{
						vNW.S<int>(args.Length, 1, "args.length");
						vNW.o<object>(args[0], "database");
						request.E((string)args[0]);
					}
					else
					{
						flag2 = Ga.uQ(command, "buildinfo");
						if (flag2)
						{
							request.S();
						}
						else
						{
							flag2 = Ga.uQ(command, "listDatabases");
							if (flag2)
							{
								request.v();
							}
							else
							{
								flag2 = Ga.uQ(command, "sqlgetschema");
								if (flag2)
								{
									vNW.S<int>(args.Length, 2, "sqlgetschema.args.length");
									vNW.o<object>(args[0], "sqlgetschema.database");
									vNW.o<object>(args[1], "sqlgetschema.collection");
									request.m((string)args[0], (string)args[1]);
								}
								else
								{
									flag2 = Ga.uQ(command, "SqlGetResultSchema");
									if (flag2)
									{
										vNW.S<int>(args.Length, 2, "sqlgetresultschema.args.length");
										vNW.o<object>(args[0], "sqlgetresultschema.database");
										vNW.o<object>(args[1], "sqlgetresultschema.query");
										request.p((string)args[0], (string)args[1]);
									}
									else
									{
										throw new PXF("The command " + command + " is not supported.");
									}
								}
							}
						}
					}
				}
			}
			request.L();
		}

		/// <summary>
		/// Needs at least one document and checks only the first. A reply without ok is returned as
		/// is, and ok of 1 or 1.0 passes. Any other value throws with code and errmsg, for example
		/// ok 0 and code 59 give Error code: [59] - "...".
		/// </summary>
		private vsG CheckStatus(vsG document)
		{
			string[] array = new string[]
			{
				"ok",
				"code",
				"errmsg"
			};
			vNy[] paths = vNy.TT(array, new string[]
			{
				"ok",
				"code",
				"errmsg"
			});
			int okIndex = 0;
			int codeIndex = 1;
			int messageIndex = 2;
			vNW.S<bool>(true, document.L().Ar() > 0, "document.size");
			vsD first = document.L().xg(0);
			vsD status = vNP.m(first, paths[okIndex]);
			bool flag = status == null;
			vsG result;
			if (flag)
			{
				result = document;
			}
			else
			{
				try
				{
					object dpn = status.dpn;
					string argumentName = "ok";
					object[] array3 = new object[2];
					array3[0] = 1;
					array3[1] = 1.0;
					vNW.i<object>(dpn, argumentName, array3);
					result = document;
				}
				catch (ArgumentException)
				{
					string text = (string)vNW.o<object>(vNP.m(first, paths[messageIndex]).dpn, "errmsg");
					object obj = vNW.o<object>(vNP.m(first, paths[codeIndex]).dpn, "code");
					throw new Exception(vTO.o("Error code: [{0}] - \"{1}\".", new object[]
					{
						obj,
						text
					}));
				}
			}
			return result;
		}
	}
	

	/// <summary>
	/// Builds one wire message in memory. Header methods (q, t() and the four-argument t) write the
	/// frame, body methods append BSON documents to the same writer, and L takes the bytes and
	/// fills in the length.
	/// </summary>
	sealed class vLR : vLN
	{
		private readonly vTL connection;

		/// <summary>
		/// Every write lands here in call order, so the header must be written before any body.
		/// </summary>
		private vTH writer = new vTH();

		private int length;

		private byte[] buffer;

		/// <summary>
		/// Set by WriteHeader; y reads it to decide whether to add $db.
		/// </summary>
		private int opCode;

		public vLR(vTL connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// Meaningful only after L has run, because buffer is null until then.
		/// </summary>
		public byte[] YO()
		{
			byte[] result = vNW.o<byte[]>(this.buffer, "buffer");
			return result;
		}

		public int Yg()
		{
			int result = this.length;
			return result;
		}

		public int YY()
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// Legacy query header (opcode 2004). The flags word ORs in 4 when connection.dss is set
		/// and 16 when dst is set, so both give 20. It is followed by db.collection, the skip count
		/// and the return count.
		/// </summary>
		public void q(string dbName, string collectionName, int numberToSkip, int numberToReturn)
		{
			this.WriteHeader(2004);
			int flags = 0;
			bool flag = this.connection.dss;
			if (flag)
			{
				flags |= 4;
			}
			flag = this.connection.dst;
			if (flag)
			{
				flags |= 16;
			}
			this.writer.OH(flags);
			this.writer.W(dbName + "." + collectionName);
			this.writer.OH(numberToSkip);
			this.writer.OH(numberToReturn);
		}

		public void E(byte[] query, byte[] fieldsSelector)
		{
			vNW.o<byte[]>(query, "query");
			vNW.o<byte[]>(fieldsSelector, "fieldsSelector");
			this.writer.Or(query);
			this.writer.Or(fieldsSelector);
		}

		public void t(vsH query)
		{
			vNW.o<vsH>(query, "bsonWriter");
			query.v(this.writer);
		}

		public void U(byte[] query)
		{
			vNW.o<byte[]>(query, "query");
			this.writer.Or(query);
		}

		public void S(vsH query)
		{
			vNW.o<vsH>(query, "bsonWriter");
			query.v(this.writer);
		}

		/// <summary>
		/// Takes the written bytes and hands the total length to vOL.b at offset 0, the slot
		/// WriteHeader filled with 0.
		/// </summary>
		public void L()
		{
			this.buffer = this.writer.Ye();
			this.length = this.writer.gZ();
			vOL.b(this.buffer, 0, this.length);
		}

		/// <summary>
		/// Inside L and S, which open and close the document, each field is written as c for name
		/// and type, W for the value and v to close the field. The bytes are then copied into the
		/// writer.
		/// </summary>
		public void v()
		{
			vsH command = new vsH(null);
			command.L();
			command.c("listDatabases", 16);
			command.W("1");
			command.v();
			// $db is added only for servers at or above vTZ.Y, using vTM.i.
			bool flag = this.connection.k.m(vTZ.Y) >= 0;
			if (flag)
			{
				command.c("$db", 2);
				command.W(vTM.i);
				command.v();
			}
			// When connection.K is not empty, vMW.k adds fields from K and C before the document
			// is closed.
			flag = !Ga.UG(this.connection.K);
			if (flag)
			{
				vMW.k(command, this.connection.K, this.connection.C);
			}
			command.S();
			this.writer.Ng(command.J(), 0, command.t());
		}

		public void S()
		{
			vsH command = new vsH(null);
			command.L();
			command.c("buildinfo", 1);
			command.W("1");
			command.v();
			this.AddDatabase(command, null);
			command.S();
			this.writer.Ng(command.J(), 0, command.t());
		}

		public void E(string dbName)
		{
			vsH command = new vsH(null);
			command.L();
			command.c("listCollections", 1);
			command.W("1");
			command.v();
			// When k.k is 4 or more, nameOnly and authorizedCollections are added, with nameOnly
			// false from vTZ.D on and true below it.
			bool flag = (int)this.connection.k.k >= 4;
			if (flag)
			{
				command.c("nameOnly", 8);
				flag = (this.connection.k.m(vTZ.D) >= 0);
				if (flag)
				{
					command.W(false);
				}
				else
				{
					command.W(true);
				}
				command.v();
				command.c("authorizedCollections", 8);
				command.W(true);
				command.v();
			}
			this.AddDatabase(command, dbName);
			flag = !Ga.UG(this.connection.K);
			if (flag)
			{
				vMW.k(command, this.connection.K, this.connection.C);
			}
			command.S();
			this.writer.Ng(command.J(), 0, command.t());
		}

		/// <summary>
		/// m and p add $db whatever the server version.
		/// </summary>
		public void m(string dbName, string collectionName)
		{
			vsH command = new vsH(null);
			command.L();
			command.c("sqlGetSchema", 2);
			command.W(collectionName);
			command.v();
			command.c("$db", 2);
			command.W(dbName);
			command.v();
			bool flag = !Ga.UG(this.connection.K);
			if (flag)
			{
				vMW.k(command, this.connection.K, this.connection.C);
			}
			command.S();
			this.writer.Ng(command.J(), 0, command.t());
		}

		public void p(string dbName, string query)
		{
			vsH command = new vsH(null);
			command.L();
			command.c("sqlGetResultSchema", 16);
			command.W(1);
			command.v();
			command.c("query", 2);
			command.W(query);
			command.v();
			command.c("schemaVersion", 16);
			command.W(1);
			command.v();
			command.c("$db", 2);
			command.W(dbName);
			command.v();
			bool flag = !Ga.UG(this.connection.K);
			if (flag)
			{
				vMW.k(command, this.connection.K, this.connection.C);
			}
			command.S();
			this.writer.Ng(command.J(), 0, command.t());
		}

		public void J()
		{
			vsH command = new vsH(null);
			command.L();
			command.c("hello", 16);
			command.W("1");
			command.v();
			this.AddDatabase(command, null);
			command.S();
			this.writer.Ng(command.J(), 0, command.t());
		}

		public void L(string dbName, string collectionName)
		{
			vsH command = new vsH(null);
			command.L();
			command.c("count", 2);
			command.W(collectionName);
			command.v();
			this.AddDatabase(command, dbName);
			command.S();
			this.writer.Ng(command.J(), 0, command.t());
		}

		/// <summary>
		/// Legacy get-more message (opcode 2005): a zero field, the full collection name, the
		/// return count and the 64-bit cursor id.
		/// </summary>
		public void t(string dbName, string collectionName, int numberToReturn, long cursorID)
		{
			this.WriteHeader(2005);
			this.writer.OH(0);
			this.writer.W(dbName + "." + collectionName);
			this.writer.OH(numberToReturn);
			this.writer.OC(cursorID);
		}

		/// <summary>
		/// getMore body. batchSize is added only when dtb is positive, and $db only when the header
		/// was not 2004, so this must be called after n or t.
		/// </summary>
		public void y(string dbName, string collectionName, long cursorID)
		{
			vsH command = new vsH(null);
			command.L();
			command.c("getMore", 18);
			command.W(cursorID);
			command.v();
			command.c("collection", 2);
			command.W(collectionName);
			command.v();
			bool flag = this.connection.dtb > 0;
			if (flag)
			{
				command.c("batchSize", 16);
				command.W(this.connection.dtb);
				command.v();
			}
			flag = (this.opCode != 2004);
			if (flag)
			{
				command.c("$db", 2);
				command.W(dbName);
				command.v();
			}
			command.S();
			this.writer.Ng(command.J(), 0, command.t());
		}

		/// <summary>
		/// Command framing for servers below vTZ.Y: a legacy query on collection vTM.u of dbName,
		/// with skip 0 and return -1.
		/// </summary>
		public void n(string dbName)
		{
			this.q(dbName, vTM.u, 0, -1);
		}

		/// <summary>
		/// Message header (opcode 2013), then a zero flags word and a zero byte before the body
		/// document.
		/// </summary>
		public void t()
		{
			this.WriteHeader(2013);
			this.writer.OH(0);
			this.writer.Ou(0);
		}

		/// <summary>
		/// Adds $db only for servers at or above vTZ.Y. An empty dbName falls back to connection.h,
		/// then connection.dsr, then vTM.i, so null with h empty and dsr "sales" gives "sales".
		/// </summary>
		private void AddDatabase(vsH query, string dbName)
		{
			bool flag = this.connection.k.m(vTZ.Y) >= 0;
			if (flag)
			{
				flag = Ga.UG(dbName);
				if (flag)
				{
					flag = Ga.UG(this.connection.h);
					if (flag)
					{
						dbName = this.connection.dsr;
					}
					else
					{
						dbName = this.connection.h;
					}
					flag = Ga.UG(dbName);
					if (flag)
					{
						dbName = vTM.i;
					}
				}
				query.c("$db", 2);
				query.W(dbName);
				query.v();
			}
		}

		/// <summary>
		/// Header fields in order: length placeholder 0, request id -1 (patched at offset 4 by
		/// vLQ), a zero field and the opcode, which is also kept for y.
		/// </summary>
		private void WriteHeader(int mode)
		{
			this.writer.OH(0);
			this.writer.OH(-1);
			this.writer.OH(0);
			this.writer.OH(mode);
			this.opCode = mode;
		}
	}
	

	/// <summary>
	/// Sends finished requests and reads replies; readBuffer is shared by every read this instance
	/// makes.
	/// </summary>
	sealed class vLQ
	{
		private readonly vHR connection;

		private readonly byte[] readBuffer = new byte[4096];

		public vLQ(vHR connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// Sends, reads the reply header and streams the body into a vHv sized from it. The
		/// header's response id is then passed to the registry's n.
		/// </summary>
		public vHv c(vLN request)
		{
			int requestId = this.connection.i();
			vHM reply = vHM.y(1, this.connection);
			this.Send(request, requestId, reply);
			vNX header = vNX.E(reply);
			vHv queryResult = new vHv(header.YV());
			this.ReadResult(reply, queryResult, header);
			this.connection.D().n(header.L().t());
			vHv result = queryResult;
			return result;
		}

		/// <summary>
		/// Like c, but the body is parsed into documents with no handler, and it fails if the reply
		/// did not end complete.
		/// </summary>
		public vsG D(vLN request)
		{
			int requestId = this.connection.i();
			vHM reply = vHM.y(1, this.connection);
			this.Send(request, requestId, reply);
			vNX header = vNX.E(reply);
			vsG documents = new vsG((vsX)null);
			this.ReadDocuments(reply, documents, header);
			this.connection.D().n(header.L().t());
			vsG result = documents;
			return result;
		}

		/// <summary>
		/// The t overloads only send and return the reply handle, leaving all reading to the
		/// caller.
		/// </summary>
		public vHM t(vLN request)
		{
			int requestId = this.connection.i();
			vHM reply = vHM.y(1, this.connection);
			this.Send(request, requestId, reply);
			vHM result = reply;
			return result;
		}

		public vHM t(vLN request, int requestId)
		{
			vHM reply = vHM.y(1, this.connection);
			this.Send(request, requestId, reply);
			vHM result = reply;
			return result;
		}

		/// <summary>
		/// The request id is written at offset 4 of the finished buffer, and the reply slot is
		/// registered under it before the bytes go out, so a reply that arrives at once already has
		/// a slot.
		/// </summary>
		private void Send(vLN request, int requestId, vHM rp)
		{
			byte[] buffer = request.YO();
			vOL.b(buffer, 4, requestId);
			this.connection.D().k(requestId, rp);
			this.connection.q(buffer);
		}

		/// <summary>
		/// Reads chunks until gT returns -1; a 0 loops again and positive counts are appended.
		/// </summary>
		private void ReadResult(vHM rp, vHv queryResult, vNX responseTo)
		{
			while (true)
			{
				int num = rp.gT(this.readBuffer);
				bool flag = num > 0;
				if (flag)
				{
					queryResult.m(this.readBuffer, 0, num);
				}
				flag = -1 == num;
				if (flag)
				{
					break;
				}
			}
			this.connection.D().n(responseTo.L().t());
		}

		private void ReadDocuments(vHM rp, vsG queryResult, vNX responseTo)
		{
			while (true)
			{
				int num = rp.gT(this.readBuffer);
				bool flag = num > 0;
				if (flag)
				{
					queryResult.X(this.readBuffer, 0, num);
				}
				flag = -1 == num;
				if (flag)
				{
					break;
				}
			}
			// rp.k() must report the reply complete after the stream ends; otherwise the error
			// names the reply id.
			bool complete = rp.k();
			if (!complete)
			{
				throw vTO.G(null, "Unable to read the documents of reply message response to {0}.", new object[]
				{
					responseTo.L().t()
				});
			}
		}
	}
	

	/// <summary>
	/// Plans a select: it sets up the BSON writer and query descriptor and picks the result shaper.
	/// It then returns either an empty result or one that runs the query through vNT.
	/// </summary>
	sealed class vLa : vLD
	{
		/// <summary>
		/// Passed unchanged to vNT as its last argument.
		/// </summary>
		private readonly bool readOnly;

		public vLa(MH cmd, vHR cn, PHR parms, jPW options, bool readOnly) : base(cmd, cn, parms, options)
		{
			this.readOnly = readOnly;
		}

		protected internal override eD YP()
		{
			PcH select = (PcH)this.b;
			vkk errors = new vkk();
			this.dtz = new vMy(this.Q, this.e, errors);
			this.M = new vNL(this.T, this.q.D(), this.e.dss, this.e.dst);
			// -1 means not set, so only set values overwrite M.o and M.duy.
			bool flag = select.p() != -1;
			if (flag)
			{
				this.M.o = select.p();
			}
			flag = (select.R() != -1);
			if (flag)
			{
				this.M.duy = select.R();
			}
			this.k = new vMI(this.Q, this.dty, this.Q.NI());
			// When this condition holds, a single select expression gets vNZ and several get vNa
			// with the plan. Otherwise vNQ reads one column built from the select list and e.N[0].
			flag = (vNW.k(select, vNW.s) || !vNW.S(select));
			if (flag)
			{
				vRX plan = vRX.q(select, this.e);
				flag = (1 == select.Al().m());
				if (flag)
				{
					this.dua = new vNZ(this.e);
				}
				else
				{
					this.dua = new vNa(this.e, plan.b);
				}
			}
			else
			{
				this.dua = new vNQ(this.e, vNy.Tx(select.Al(), this.e.N[0]));
			}
			jWj[] array = this.k.TK(this.T, this.b);
			// A p() of 0 gives vNO over the fields without writing or sending any query.
			flag = (select.p() == 0);
			eD result;
			if (flag)
			{
				result = new vNO(array);
			}
			else
			{
				this.dtz.ge(this.b);
				this.M.T = this.dtz.Yu();
				this.M.C = this.dtz.Yw();
				// The BSON writer collects errors instead of throwing, so they are checked after
				// ge and the M assignments and reported together.
				flag = (errors.f() > 0);
				if (flag)
				{
					throw vTO.G(null, "Failed to write bson, {0}", new object[]
					{
						errors.ToString()
					});
				}
				result = new vNM(array, new vNT(this.dty, this.M, this.dua, this.readOnly), this.e);
			}
			return result;
		}
	}
	

	/// <summary>
	/// Chooses the batched path for servers below vTZ.Y unless e.dtd is set, and the direct path
	/// otherwise.
	/// </summary>
	sealed class vLF : vLD
	{
		public vLF(MH cmd, vHR cn, PHR parms) : base(cmd, cn, parms, null)
		{
		}

		protected internal override eD YP()
		{
			eD result;
			bool flag = !this.e.dtd && this.e.k.m(vTZ.Y) < 0;
			if (flag)
			{
				result = this.ExecuteBatched();
			}
			else
			{
				result = this.ExecuteDirect();
			}
			return result;
		}

		/// <summary>
		/// Copies the statement into a new Pcc with an empty PTk&lt;PTG&gt;, writes it to BSON and
		/// sends it at once through vLc.a. The target is database T, collection vTM.u, skip 0 and
		/// return -1. The reply is read through vLL with columns from BuildColumns.
		/// </summary>
		private eD ExecuteDirect()
		{
			this.dtz = new vMN(this.Q, this.e);
			Pcc query = new Pcc((Hs)null);
			query.TT(this.b.AY());
			query.TC(new PTk<PTG>());
			query.TM(this.b.AQ());
			query.v(((PcH)this.b).b());
			query.n(((Pcc)this.b).E());
			this.dtz.ge(query);
			this.k = new vMI(this.Q, this.dty, this.Q.NI());
			jWj[] resultBatchFields = this.k.TK(this.T, this.b);
			vNy[] nonArrayColumns = this.BuildColumns(this.b, this.e);
			return new vNs(resultBatchFields, new vLL(new vLs(this.dty, new vLc(this.dty).a(this.T, vTM.u, 0, -1, this.dtz.Yu())), nonArrayColumns), 0, this.e);
		}

		/// <summary>
		/// Follows vLa.YP without its vNQ branch, passing false as the last vNT argument.
		/// </summary>
		private eD ExecuteBatched()
		{
			PcH select = (PcH)this.b;
			vkk errors = new vkk();
			this.dtz = new vMy(this.Q, this.e, errors);
			this.M = new vNL(this.T, base.q.D(), this.e.dss, this.e.dst);
			bool flag = select.p() != -1;
			if (flag)
			{
				this.M.o = select.p();
			}
			flag = (select.R() != -1);
			if (flag)
			{
				this.M.duy = select.R();
			}
			this.k = new vMI(this.Q, this.dty, this.Q.NI());
			vRX plan = vRX.q(select, this.e);
			flag = (1 == select.Al().m());
			if (flag)
			{
				this.dua = new vNZ(this.e);
			}
			else
			{
				this.dua = new vNa(this.e, plan.b);
			}
			jWj[] array = this.k.TK(this.T, this.b);
			flag = (select.p() == 0);
			eD result;
			if (flag)
			{
				result = new vNO(array);
			}
			else
			{
				this.dtz.ge(this.b);
				this.M.T = this.dtz.Yu();
				this.M.C = this.dtz.Yw();
				flag = (errors.f() > 0);
				if (flag)
				{
					throw vTO.G(null, "Failed to write bson, {0}", new object[]
					{
						errors.ToString()
					});
				}
				result = new vNM(array, new vNT(this.dty, this.M, this.dua, false), this.e);
			}
			return result;
		}

		/// <summary>
		/// Makes one column per select expression, with y set to its position. A PLb expression
		/// whose U is DOCUMENT becomes $ROOT, which makes vLM skip the row counter. Every other
		/// expression is parsed from U and X with a comma separator and e.N[0], so DOCUMENT
		/// followed by another expression gives [$ROOT at 0, parsed column at 1].
		/// </summary>
		private vNy[] BuildColumns(PHR statement, vTL connection)
		{
			PTk<PTG> expressions = statement.Al();
			vNy[] array = new vNy[expressions.m()];
			for (int i = 0; i < expressions.m(); i++)
			{
				vNy column = null;
				PTG expr = expressions.f(i);
				bool flag = expr is PLb && Ga.uQ("DOCUMENT", expr.U());
				if (flag)
				{
					column = new vNy();
					column.c = "$ROOT";
					column.y = i;
					column.O = expr.X();
				}
				else
				{
					string[] keys = new string[]
					{
						expr.U()
					};
					string[] values = new string[]
					{
						expr.X()
					};
					column = vNy.X(keys, values, ",", connection.N[0]);
					column.y = i;
				}
				array[i] = column;
			}
			return array;
		}
	}
}
