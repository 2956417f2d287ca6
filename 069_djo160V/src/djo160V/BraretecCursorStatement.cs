/*
 * Serves TDS cursor requests for a client session. A cursor object is built from request
 * arguments; d() prepares its statement and streams column metadata, table names, column info and
 * cursor values back, w() performs a cursor insert through a generated parameterized INSERT, and
 * F() sends only the closing tokens. Each of these writes through QTd into a QjQ buffer and
 * flushes with QQQ.H, marking just the final flush as last. Cursor ids come from a static counter
 * shared by all instances. QQV carries one column's description from a row source to the metadata
 * writers.
 */
using System;

namespace djo160V
{
	/// <summary> ODBC cursor in ODBC cursor execution is supported. </summary>
	class QQd : QQQ
	{
		private QjK connection;
		/// <summary> Cursor identity value. </summary>
		private int cursorId;
		/// <summary> TDSCursorName </summary>
		private string statementText;
		private int scrollOptions;
		private int concurrencyOptions;
		private int rowCount;
		/// <summary>
		/// Read once from the connection at construction and passed to every QTd writer this cursor
		/// uses.
		/// </summary>
		private long tdsVersion;

		public QQd(QjK connection, QjV[] arguments)
			: base()
		{
			this.connection = connection;
			// Only exactly five arguments get through: more are rejected here, and fewer fail on
			// the index reads below, which the catch rethrows as QTw with code 16.
			if (arguments.Length > 5)
			{
				throw new QTw(16, "Parameters are invalid.");
			}
			try
			{
				tdsVersion = this.connection.Xk();
				// Drawn from the shared static counter, so each new cursor takes the next id even
				// across connections.
				this.cursorId = NextCursorId();
				this.statementText = (string)arguments[1].A;
				// A null option argument defaults to 0; a non-null one must box an int or the cast
				// throws into the catch.
				scrollOptions = arguments[2].A == null ? 0 : (int)arguments[2].A;
				this.concurrencyOptions = arguments[3].A == null ? 0 : (int)arguments[3].A;
				rowCount = arguments[4].A == null ? 0 : (int)arguments[4].A;
			}
			catch (System.Exception ex)
			{
				throw new QTw(16, jnO.LY(ex));
			}
		}

		/// <summary> TDSCursorPrepExec. </summary>
		public void d()
		{
			try
			{
				QTg statement = QTg.t(this.statementText);
				// The context is chosen by the first part (b) of the table name taken from the
				// parsed statement's tree.
				QjT tableName = QTg.e(statement.u().bbs);
				gB context = connection.XA(tableName.b);
				// Mode 2 is passed through to Fd.L; the insert path uses mode 0.
				QQR prepared = K(connection, statement, 2, context, null);
				QjQ buffer = new QjQ();
				// The metadata, table-name and column-info sends each flush as non-final packets
				// before the cursor values are appended to the same buffer.
				SendColumnMetadata(connection, prepared, buffer);
				SendTableNames(connection, tableName, buffer);
				SendColumnInfo(connection, prepared, buffer);
				QTd.k(buffer, tdsVersion, 17, 193, 0L);
				QTd.H(buffer, 0);
				Qji intKey = Qji.t((short)4);
				// The cursor id written here is the value Qjs.R later matches through u().
				QTd.C(buffer, tdsVersion, 0, null, 1, 0, 0, intKey, this.cursorId);
				QTd.C(buffer, tdsVersion, 2, null, 1, 0, 0, intKey, 2);
				QTd.C(buffer, tdsVersion, 3, null, 1, 0, 0, intKey, 4);
				QTd.C(buffer, tdsVersion, 4, null, 1, 0, 0, intKey, 65535);
				QTd.o(buffer, tdsVersion, (short)0, (short)224, 0L);
				QQQ.H(connection, 4, buffer, true);
			}
			catch (System.Exception ex)
			{
				throw new QTw(0, jnO.LY(ex));
			}
		}

		/// <summary>  TDSCursorClose. </summary>
		public void F()
		{
			try
			{
				// Closing writes only the trailing tokens and sends them as the final packet.
				QjQ buffer = new QjQ();
				QTd.H(buffer, 0);
				QTd.o(buffer, tdsVersion, (short)0, (short)224, 0L);
				QQQ.H(connection, 4, buffer, true);
			}
			catch (System.Exception ex)
			{
				throw new QTw(0, jnO.LY(ex));
			}
		}

		/// <summary> Cursor insert operation. </summary>
		/// <param name="arguments">
		///   {operation, cursorHandle, fetchSize, tableName,
		///    columnName, data, columnName, data, ...)
		/// </param>
		/// <note> Only for internal use. </note>
		public void w(QjV[] arguments)
		{
			try
			{
				QjQ buffer = new QjQ();
				// The operation code is read from index 1, the table name from index 3, and
				// column/value pairs from index 4 on.
				int operation = (int)arguments[1].A;
				int fetchSize = (int)arguments[2].A;
				QjT tableName = QTg.e((string)arguments[3].A);
				gB context = connection.XA(tableName.b);
				// Any operation other than CursorOpInsert (4) is rejected, so the insert is the
				// only cursor command handled.
				if (operation == CursorOpInsert)
				{
					if (arguments.Length < 5)
					{
						throw new QTw(0, "Invalid parameters of cursor operation insert.");
					}
					jXM<EF> parameters = new jXM<EF>();
					jRR values = new jRR();
					jRR sql = new jRR();
					sql.Tn("INSERT INTO ").Tn(QuoteIdentifier(tableName.Y)).Tn(" (");
					// For six arguments the loop emits INSERT INTO "T" ("c4","c5") VALUES
					// (@P4,@P5), naming each parameter after its argument index.
					for (int index = 4; index < arguments.Length; index++)
					{
						string column = jRw.u(arguments[index].y, 1);
						object value = arguments[index].A;
						string parameterName = "P" + index;
						parameters.Add(new EF(parameterName, value));
						sql.Tn(QuoteIdentifier(column));
						// The comma is skipped after the last argument, keeping column and value
						// lists the same length.
						if (index < arguments.Length - 1)
						{
							sql.Tn(",");
						}
						values.Tn("@").Tn(parameterName);
						if (index < arguments.Length - 1)
						{
							values.Tn(",");
						}
					}
					sql.Tn(") VALUES (").Tn(values.ToString()).Tn(")");
					UZ statement = UZ.a(sql.ToString());
					int[] affected = new int[1];
					ExecuteInsert(statement, context, parameters, affected);
					// The affected-row count from ExecuteInsert goes into the done token ahead of
					// the closing tokens.
					QTd.k(buffer, tdsVersion, 17, 195, affected[0]);
				}
				else
				{
					throw new QTw(0, "Unsupported cursor command.");
				}
				QTd.H(buffer, 0);
				QTd.o(buffer, tdsVersion, (short)0, (short)224, 0L);
				QQQ.H(connection, 4, buffer, true);
			}
			catch (System.Exception ex)
			{
				throw new QTw(0, jnO.LY(ex));
			}
		}

		public override void gD(QjK connection, QTg statement, object[] parameters)
		{
		}

		/// <summary>Get cursor identity value.</summary>
		public int u()
		{
			int id = this.cursorId;
			return id;
		}

		/// <summary> Send column metadata. </summary>
		private void SendColumnMetadata(QjK conn, QQj columns, QjQ buffer)
		{
			long version = conn.Xk();
			Qjd collation = conn.XD();
			// One extra column is counted for the ROWSTAT entry appended after the loop.
			int count = columns.Xr() + 1;
			buffer.a(129);
			buffer.s(count);
			QQV column = new QQV();
			for (int index = 0; index < columns.Xr(); index++)
			{
				short flags = 0;
				columns.UE(index, column);
				// Flag bits: 1 for case sensitive, 4 when the column is not signed, 16 for auto
				// increment.
				if (column.R)
				{
					flags |= 1;
				}
				if (!column.b)
				{
					flags |= 4;
				}
				if (column.L)
				{
					flags |= 16;
				}
				QTd.P(buffer, version, null, column.a, 0, column.y, (short)column.N, (byte)column.V, (byte)column.X, flags, collation);
				// Each column's metadata is flushed as its own non-final packet.
				QQQ.H(conn, 4, buffer, false);
			}
			QTd.P(buffer, version, null, "ROWSTAT", 0, (byte)56, (short)4, (byte)0, (byte)0, (short)0, collation);
			QQQ.H(conn, 4, buffer, false);
		}

		/// <summary> Send table name information. </summary>
		private void SendTableNames(QjK conn, QjT tableName, QjQ buffer)
		{
			string[] names = new string[] {
				tableName.b, tableName.cnt, tableName.Y
			};
			QTd.F(buffer, connection.Xk(), names);
			QQQ.H(conn, 4, buffer, false);
		}

		/// <summary> Send column information. </summary>
		private void SendColumnInfo(QjK conn, QQj columns, QjQ buffer)
		{
			try
			{
				int count = columns.Xr();
				buffer.a(165);
				// Three bytes per entry, one entry per column plus ROWSTAT: two columns give a
				// length of 9.
				buffer.s((count + 1) * 3);
				QQV column = new QQV();
				for (int index = 0; index < count; index++)
				{
					columns.UE(index, column);
					// Auto-increment columns get status 8; others get 0.
					byte status = column.L ? (byte)8 : (byte)0;
					QTd.F(buffer, (byte)(index + 1), (byte)1, status);
				}
				// The ROWSTAT entry uses index count+1, so two columns end with the entry (3, 0,
				// 20).
				QTd.F(buffer, (byte)(count + 1), (byte)0, (byte)20);
				QQQ.H(conn, 4, buffer, false);
			}
			catch (System.Exception ex)
			{
				throw new QTw(0, jnO.LY(ex));
			}
		}

		/// <summary>Encloses an identifier in the configured identifier quotes.</summary>
		private static string QuoteIdentifier(string name)
		{
			string openQuote = jFB.y.K("IdentifierOpenQuote");
			string closeQuote = jFB.y.K("IdentifierCloseQuote");
			// If either configured quote is empty, both fall back to a double quote.
			if (jnO.Oa(openQuote) || jnO.Oa(closeQuote))
			{
				openQuote = "\"";
				closeQuote = "\"";
			}
			string text = name == null ? "" : name;
			// Closing quotes inside the name are doubled, so a"b becomes "a""b"; a null name
			// yields "".
			return openQuote + text.Replace(closeQuote, closeQuote + closeQuote) + closeQuote;
		}

		/// <summary>Generate cursor identity value which is unique.</summary>
		private static int NextCursorId()
		{
			lastCursorId++;
			// Ids run 1 to 16777214, then the counter resets and 0 is returned before counting up
			// again.
			if (lastCursorId == 16777215)
			{
				lastCursorId = 0;
			}
			return lastCursorId;
		}

		/// <summary>Run the insert statement with its parameters.</summary>
		/// <note> Only for internal use. 
		/// </note>
		private void ExecuteInsert(UZ statement, gB context, jXM<EF> parameters, int[] affected)
		{
			try
			{
				Es scope = new Es();
				scope.R(context);
				scope.H(1);
				scope.V(statement);
				Fd command = new Fd(context);
				command.ayv = scope;
				// Mode 0 here, while statements prepared through K for d() use mode 2.
				command.L = 0;
				command.O = scope.N();
				if (parameters != null)
				{
					jXg<EF> iterator = parameters.V();
					try
					{
						while (iterator.MoveNext())
						{
							command.j().Add(iterator.Current);
						}
					}
					finally
					{
						if (iterator != null)
						{
							((System.IDisposable)iterator).Dispose();
						}
					}
				}
				command.x(statement);
				if (affected != null && affected.Length > 0)
				{
					// Only the first entry of ayw is copied back, through the caller's one-element
					// array.
					affected[0] = command.ayw[0];
				}
			}
			catch (System.Exception ex)
			{
				throw new QTw(15, jOQ.u(ex));
			}
		}
		private static int lastCursorId = 0;

		private static int CursorOpInsert = 4;
	}

	/// <summary>
	/// Reused per column: QQj.UE fills it, then its fields feed the TDS column metadata and flags.
	/// </summary>
	class QQV
	{
		/// <summary> Column name </summary>
		public string a;
		/// <summary> Column type </summary>
		public byte y;
		/// <summary> Precision </summary>
		public int N;
		/// <summary> Scale </summary>
		public int V;
		/// <summary> Column display size </summary>
		public int X;
		/// <summary> Case sensitive </summary>
		public bool R;
		/// <summary> Signed </summary>
		public bool b;
		/// <summary> Auto increment </summary>
		public bool L;
	}
}
