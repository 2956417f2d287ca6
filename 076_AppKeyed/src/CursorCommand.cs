/*
 * Serves a server-side cursor over one stored SELECT text. The constructor captures the text, the
 * options and a process-wide id. OpenCursor runs the statement once to describe its columns plus a
 * trailing ROWSTAT column, then replies with the cursor id and options. FetchCursor and
 * ScrollCursor re-run the statement as a paged query for the requested rows, storing a
 * KeyPredicateState per row number. ApplyCursorChange uses those states for a positioned UPDATE.
 * Row writing reuses the column arrays filled during OpenCursor, so OpenCursor must run before any
 * fetch.
 */
using System;
namespace App.Keyed
{
	internal class CursorCommand : StatementBase
	{
		private PacketChannel channel;
		/// <summary>
		/// Shared by every instance, so cursor ids are unique across instances until NextCursorId
		/// wraps.
		/// </summary>
		private static int cursorCounter = 0;
		/// <summary>
		/// Operation codes compared against arguments[1] in ApplyCursorChange; an update must
		/// arrive as UpdateOperation | SetPositionOperation, i.e. 33, while insert is matched as 4
		/// on its own.
		/// </summary>
		private static int UpdateOperation = 1;
		private static int InsertOperation = 4;
		private static int SetPositionOperation = 32;
		/// <summary>
		/// The only fetch type FetchCursor accepts; it is also the value used when the fetch type
		/// argument can't be read.
		/// </summary>
		private static int SupportedFetchType = 1;
		private int cursorId;
		private string statementText;
		private int scrollOptions;
		private int concurrencyOptions;
		private int rowCount;
		private long protocolVersion;
		/// <summary>
		/// Number of the row whose state was last stored, counted from 1; stays -1 until a row is
		/// fetched or loaded.
		/// </summary>
		private int currentRow = -1;
		/// <summary>
		/// One CursorState per row number, filled while rows are fetched or loaded and read by the
		/// positioned update.
		/// </summary>
		private KeyedStore<int, CursorState> rowStates = new KeyedStore<int, CursorState>();

		/// <summary>
		/// arguments[1] holds the statement text and 2 to 4 the scroll options, concurrency options
		/// and row count, where null or an absent argument leaves 0. More than five arguments fail
		/// with code 16 before anything is read, and any read or cast failure is rethrown with the
		/// same code.
		/// </summary>
		public CursorCommand(PacketChannel channelIn, RestrictionItem[] arguments)
		{
			channel = channelIn;

			if (arguments.Length > 5)
			{
				throw new DatabaseException(16, "Parameters are invalid.");
			}

			try
			{
				protocolVersion = channel.fd();
				cursorId = NextCursorId();
				statementText = ((string)arguments[1].x);

				if (arguments.Length > 2)
				{
					scrollOptions = (arguments[2].x == null ? 0 : (int)arguments[2].x);
				}

				if (arguments.Length > 3)
				{
					concurrencyOptions = (arguments[3].x == null ? 0 : (int)arguments[3].x);
				}

				if (arguments.Length > 4)
				{
					rowCount = (arguments[4].x == null ? 0 : (int)arguments[4].x);
				}

				currentRow = -1;
			}

			catch (Exception ex)
			{
				throw new DatabaseException(16, StringSplitter.vP(ex));
			}
		}

		/// <summary>
		/// Runs the statement once in mode 2 only to describe its columns. It then sends the column
		/// metadata, table name and column info as partial packets, and ends with the cursor's
		/// output values in a final packet.
		/// </summary>
		public void OpenCursor()
		{
			try
			{
				BatchRequest request = BatchRequest.j(statementText, TdsServerInstance.Defaults);
				ConnectionContext context = request.b().Ud();
				ConnectionInfo connection = channel.dQ(context.g());

				// The looked-up name comes from the statement's own context, so an unknown
				// database fails here; the catch below rewraps it with code 0.
				if (connection == null)
				{
					throw new DatabaseException(0, RemotingMessages.FormatMessage("The database '{0}' doesn't exist.", new object[] { context.g() }));
				}

				RowSetReader reader = PrepareStatement(channel, request, 2, connection, null);
				PacketWriter2 writer = new PacketWriter2();
				WriteCursorMetadata(channel, reader, writer);
				WriteTableName(channel, context, writer);
				WriteColumnInfo(channel, reader, writer);
				CommonValues.V(writer, protocolVersion, 17, 193, 0L);
				CommonValues.g(writer, 0);
				SqlTypeInfo intType = SqlTypeInfo.R(4);
				// Output ordinal 0 carries cursorId.
				CommonValues.O(writer, protocolVersion, 0, null, 1, 0, 0, intType, cursorId);

				// Bit 0x20000 is tested first, so when both bits are set the value 2 is sent; with
				// neither bit set nothing is written for ordinal 2.
				if ((scrollOptions & 0x20000) > 0)
				{
					CommonValues.O(writer, protocolVersion, 2, null, 1, 0, 0, intType, 2);
				}
				else if ((scrollOptions & 0x10000) > 0)
				{
					CommonValues.O(writer, protocolVersion, 2, null, 1, 0, 0, intType, 1);
				}

				// Ordinals 3 and 4 are fixed at 4 and int.MaxValue whatever options were stored.
				CommonValues.O(writer, protocolVersion, 3, null, 1, 0, 0, intType, 4);
				CommonValues.O(writer, protocolVersion, 4, null, 1, 0, 0, intType, 2147483647);
				CommonValues.r(writer, protocolVersion, 0, 224, 0L);
				SendBatchPacket(channel, 4, writer, true);
			}

			catch (Exception ex)
			{
				throw new DatabaseException(0, StringSplitter.vP(ex));
			}
		}

		/// <summary>
		/// Only sends an empty completion reply; rowStates and currentRow are left as they are.
		/// </summary>
		public void CloseCursor()
		{
			try
			{
				PacketWriter2 writer = new PacketWriter2();
				CommonValues.g(writer, 0);
				CommonValues.r(writer, protocolVersion, 0, 224, 0L);
				SendBatchPacket(channel, 4, writer, true);
			}
			catch (Exception ex)
			{
				throw new DatabaseException(0, StringSplitter.vP(ex));
			}
		}

		/// <summary>
		/// If arguments[1] is missing, null or not an int, the empty catch keeps fetchType at
		/// SupportedFetchType. So only an explicit other value is rejected, and that rejection uses
		/// code 16 because it is outside the try.
		/// </summary>
		public void FetchCursor(RestrictionItem[] arguments)
		{
			int fetchType = SupportedFetchType;

			try
			{
				fetchType = (int)arguments[1].x;
			}

			catch (Exception)
			{
			}

			if (SupportedFetchType == fetchType)
			{
				PacketWriter2 writer = new PacketWriter2();
				CommonValues.g(writer, 0);
				CommonValues.r(writer, protocolVersion, 129, 224, 0L);

				try
				{
					BatchRequest request = BatchRequest.s(statementText);

					if ((request.R() is CursorSelectStatement))
					{
						// Always starts at row 1 and fetches one row forward, so the paged query
						// gets count 1 and offset 0.
						SendFetchResult(request, 1, 1, true);
					}
					else
					{
						throw new DatabaseException(0, "Not support TDS Exception");
					}
				}

				catch (Exception ex)
				{
					throw new DatabaseException(0, StringSplitter.vP(ex));
				}

			}
			else
			{
				throw new DatabaseException(16, "Parameters are invalid.");
			}
		}

		/// <summary>
		/// arguments[1] to [3] hold fetch options, row number and count, with null meaning 0. Bit
		/// 0x10 wins over bit 0x100. The first runs a paged fetch, and the second only echoes row
		/// number and count back as output values without querying. With neither bit set the call
		/// fails, and all errors leave with code 0.
		/// </summary>
		public void ScrollCursor(RestrictionItem[] arguments, bool forward)
		{
			try
			{
				int fetchOptions = arguments[1].x == null ? 0 : (int)arguments[1].x;
				int rowNumber = arguments[2].x == null ? 0 : (int)arguments[2].x;
				int fetchCount = arguments[3].x == null ? 0 : (int)arguments[3].x;
				BatchRequest request = BatchRequest.j(statementText, TdsServerInstance.Defaults);

				if ((fetchOptions & 0x10) > 0)
				{
					if ((request.R() is CursorSelectStatement))
					{
						SendFetchResult(request, rowNumber, fetchCount, forward);
					}
					else
					{
						throw new DatabaseException(0, "Not support TDS Exception");
					}
				}
				else if ((fetchOptions & 0x100) > 0)
				{
					SqlTypeInfo intType = SqlTypeInfo.R(4);
					PacketWriter2 writer = new PacketWriter2();
					CommonValues.V(writer, protocolVersion, 17, 193, 0L);
					CommonValues.g(writer, 0);
					CommonValues.O(writer, protocolVersion, 0, null, 1, 0, 0, intType, rowNumber);
					CommonValues.O(writer, protocolVersion, 1, null, 1, 0, 0, intType, fetchCount);
					CommonValues.r(writer, protocolVersion, 0, 224, 0L);
					SendBatchPacket(channel, 4, writer, true);
				}
				else
				{
					throw new DatabaseException(0, "Not support TDS Exception");
				}
			}

			catch (Exception ex)
			{
				throw new DatabaseException(0, StringSplitter.vP(ex));
			}
		}

		/// <summary>
		/// arguments[1] is the operation, [2] the row number relative to the current row and [3]
		/// the object name. Each argument from index 4 on gives a column name in V and its value in
		/// x. Both branches write their affected-row count into one writer, which the shared tail
		/// completes and sends as a final packet.
		/// </summary>
		public void ApplyCursorChange(RestrictionItem[] arguments)
		{
			try
			{
				PacketWriter2 writer = new PacketWriter2();
				int operation = (int)arguments[1].x;
				int rowNumber = (int)arguments[2].x;
				ConnectionContext context = ObjectNameHelper.ParseObjectName((string)arguments[3].x);
				ConnectionInfo connection = channel.dQ(context.g());

				if (connection == null)
				{
					throw new DatabaseException(0, RemotingMessages.FormatMessage("The database '{0}' doesn't exist.", new object[] { context.g() }));
				}

				if (operation == InsertOperation)
				{
					if (arguments.Length < 5)
					{
						throw new DatabaseException(0, "Invalid parameters of cursor operation insert.");
					}

					ParameterList<Parameter> parameters = new ParameterList<Parameter>();
					TextBuilder text = new TextBuilder();
					DmlBuilder insertBuilder = new DmlBuilder(null);

					ExpressionList<Expression> assignments = new ExpressionList<Expression>();

					for (int index = 4; index < arguments.Length; index++)
					{
						// Each column becomes both a parameter named after the column and an
						// assignment of @column, so the generated INSERT binds values by column
						// name.
						String columnName = (String)arguments[index].V;
						columnName = TextComparer.I(columnName, 1);
						Object value = arguments[index].x;
						Parameter parameter = new Parameter(columnName, value);
						parameters.Add(parameter);

						IdentifierExpression identifier = new IdentifierExpression("@" + columnName);
						ColumnAssignment assignment = new ColumnAssignment(columnName, identifier);
						assignments.Add(assignment);
					}

					insertBuilder.Ui(assignments);
					insertBuilder.Ua(context);
					NameFormatter formatter = NameFormatter.A();
					BatchRequest request = BatchRequest.s(formatter.jP(insertBuilder));
					// A one-element array serves as an out parameter for the affected-row count.
					int[] affectedRows = new int[1];
					ExecuteNonQuery(request, connection, parameters, affectedRows);
					CommonValues.V(writer, protocolVersion, 17, 195, affectedRows[0]);
				}
				else if (operation == (UpdateOperation | SetPositionOperation))
				{
					if (arguments.Length < 5)
					{
						throw new DatabaseException(0, "Invalid parameters of cursor operation update.");
					}

					// The key state is looked up for the row at current + rowNumber - 1. If
					// missing, that row is loaded; e.g. current row 10 and rowNumber 3 load
					// row 12.
					int targetRow = GetCurrentRow() + rowNumber - 1;
					CursorState state = rowStates.Contains(targetRow) ? rowStates.s(targetRow) : null;

					if (state == null)
					{
						LoadRowStates(channel, targetRow, 1);
						state = rowStates.Contains(targetRow) ? rowStates.s(targetRow) : null;
					}

					if (state == null)
					{
						throw new DatabaseException(0, "Invalid cursor state.");
					}

					ParameterList<Parameter> parameters = new ParameterList<Parameter>();
					TextBuilder text = new TextBuilder();
					text.eL("UPDATE ").eL(QuoteIdentifier(context.l())).eL(" SET ");

					for (int index = 4; index < arguments.Length; index++)
					{
						String columnName = (String)arguments[index].V;
						columnName = TextComparer.I(columnName, 1);
						Object value = arguments[index].x;
						// Parameter names come from the argument index, so columns a and b at
						// indexes 4 and 5 give SET [a]=@p4,[b]=@p5. The key parameters use a k
						// prefix, so the two sets of names don't clash.
						String parameterName = "p" + index;
						Parameter parameter = new Parameter(parameterName, value);
						parameters.Add(parameter);
						text.eL(QuoteIdentifier(columnName));
						text.eL("=@").eL(parameterName);

						// The comma goes only between items, never after the last column.
						if (index < arguments.Length - 1)
						{
							text.eL(",");
						}
					}

					// The predicate holds the flagged column values captured when the row was
					// fetched, so the row is matched by those values rather than by its position.
					text.eL(" WHERE ");
					text.eL(state.GetWhereClause());
					ParameterList<Parameter> keyParameters = state.GetParameters();
					parameters.E(keyParameters);
					BatchRequest request = BatchRequest.s(text.ToString());
					int[] affectedRows = new int[1];
					ExecuteNonQuery(request, connection, parameters, affectedRows);
					CommonValues.V(writer, protocolVersion, 17, 195, affectedRows[0]);
				}
				else
				{
					throw new DatabaseException(0, "Unsupported cursor command.");
				}

				// Shared tail for both operations; the unsupported branch throws before reaching
				// it.
				CommonValues.g(writer, 0);
				CommonValues.r(writer, protocolVersion, 0, 224, 0L);
				SendBatchPacket(channel, 4, writer, true);
			}

			catch (Exception ex)
			{
				throw new DatabaseException(0, StringSplitter.vP(ex));
			}
		}

		public override void Execute(PacketChannel channelIn, BatchRequest request, object[] arguments)
		{
		}

		public int GetCursorId()
		{
			return cursorId;
		}

		/// <summary>
		/// Turns the 1-based rowNumber into a 0-based offset: row 5 gives offset 4, while 0 or a
		/// negative value passes through unchanged. It runs the paged query in mode 0, streams the
		/// rows, then adds the fetched count and a final packet.
		/// </summary>
		private void SendFetchResult(BatchRequest request, int rowNumber, int fetchCount, bool forward)
		{
			int offset = rowNumber > 0 ? rowNumber - 1 : rowNumber;
			String queryText = BuildPagedQuery((CursorSelectStatement)request.R(), fetchCount, offset);
			BatchRequest pagedRequest = BatchRequest.s(queryText);
			ConnectionContext context = request.b().Ud();
			ConnectionInfo connection = channel.dQ(context.g());

			if (connection == null)
			{
				throw new DatabaseException(16, RemotingMessages.FormatMessage("The database '{0}' doesn't exist.", new object[] { context.g() }));
			}

			RowSetReader reader = PrepareStatement(channel, pagedRequest, 0, connection, null);
			PacketWriter2 writer = new PacketWriter2();
			int fetched = WriteFetchedRows(channel, reader, writer, rowNumber, forward);
			CommonValues.V(writer, protocolVersion, 17, 193, fetched);
			CommonValues.g(writer, 0);
			CommonValues.r(writer, protocolVersion, 0, 224, 0L);
			SendBatchPacket(channel, 4, writer, true);
		}

		/// <summary>
		/// Appends a ROWSTAT column after the result's own columns, so the arrays filled by
		/// WriteColumnMetadata hold one entry more than the result set. WriteFetchedRows writes the
		/// value 1 for that column on each row.
		/// </summary>
		private void WriteCursorMetadata(PacketChannel channelIn, IRowsetResult result, PacketWriter2 writer)
		{
			PacketHeader[] columns = new PacketHeader[result.ft().Length + 1];
			Array.Copy(result.ft(), columns, result.ft().Length);
			PacketHeader rowStatus = new PacketHeader();
			rowStatus.Label = "ROWSTAT";
			rowStatus.Kind = SqlTypeInfo.c.X;
			rowStatus.Size = SqlTypeInfo.c.o;
			rowStatus.IsFinal = false;
			rowStatus.Offset = SqlTypeInfo.c.dhf;
			rowStatus.Code = SqlTypeInfo.c.dhg;
			columns[(columns.Length - 1)] = rowStatus;
			WriteColumnMetadata(channelIn, result.fV(), columns, writer);
		}

		/// <summary>
		/// Only forward fetches are served; a backward one fails before any row is read. Rows are
		/// numbered from startRow, so startRow 5 gives rows 5, 6 and 7. Each row's state is stored
		/// before its values are written, while the reader is still on that row.
		/// </summary>
		private int WriteFetchedRows(PacketChannel channelIn, IRowsetResult result, PacketWriter2 writer, int startRow, bool forward)
		{
			long version = channelIn.fd();
			ExecutionOptions options = channelIn.ff();
			int fetched = 0;
			PacketHeader[] columns = result.ft();
			int columnCount = columns.Length;

			if (forward)
			{
				writer.WriteByte(129);
				writer.WriteInt16(65535);
			}
			else
			{
				throw new DatabaseException(0, "Unsupported fetch command");
			}

			try
			{
				while (result.fw())
				{
					writer.WriteByte(209);
					Object[] values = new Object[columnCount];
					// currentRow must be set first because StoreRowState keys on it.
					SetCurrentRow(startRow + fetched);
					StoreRowState(CreateRowState(result, columns));

					for (int column = 0; column < columnCount; column++)
					{
						Object value = result.dK(column);
						values[column] = value;
						bool isLargeType = false;

						// Columns with type code 99, 35 or 34 are not encoded from their value;
						// only the 0xFFFF marker is written in their place.
						if ((this.columnTypes[column] == 99) || (this.columnTypes[column] == 35) || (this.columnTypes[column] == 34))
						{
							isLargeType = true;
						}

						if (isLargeType)
						{
							writer.WriteInt16BigEndian(65535);
						}
						else
						{
							// Types, lengths, precisions and scales come from the arrays
							// WriteColumnMetadata filled during OpenCursor, so a fetch before
							// OpenCursor finds them null.
							CommonValues.P(writer, version, this.columnTypes[column], options, columnMaxLengths[column], columnPrecisions[column], columnScales[column], value);
						}
					}

					CommonValues.P(writer, version, SqlTypeInfo.c.X, options, SqlTypeInfo.c.o, SqlTypeInfo.c.dhf, SqlTypeInfo.c.dhg, 1);
					fetched++;
					// Each row is sent as its own packet as soon as it is written.
					SendPacket(channelIn, 4, writer, 0);
				}
			}

			catch (Exception ex)
			{
				throw new DatabaseException(16, ExceptionFormatter.u(ex));
			}

			return fetched;
		}

		/// <summary>
		/// Sends the three name parts taken from the statement's context as a partial packet,
		/// between the column metadata and the column info in OpenCursor.
		/// </summary>
		private void WriteTableName(PacketChannel channelIn, ConnectionContext context, PacketWriter2 writer)
		{
			String[] nameParts = new String[3];
			nameParts[0] = context.g();
			nameParts[1] = context.F();
			nameParts[2] = context.l();
			CommonValues.l(writer, channel.fd(), nameParts);
			SendBatchPacket(channelIn, 4, writer, false);
		}

		/// <summary>
		/// Entries are built in a separate writer so their total length can be written before them.
		/// Each result column gets its ordinal counted from 1, with status 8 when IsFinal is set
		/// and 0 otherwise. A last entry with ordinal columnCount + 1 and status 20 stands for the
		/// ROWSTAT column. The byte cast makes ordinals wrap after 255.
		/// </summary>
		private void WriteColumnInfo(PacketChannel channelIn, IRowsetResult result, PacketWriter2 writer)
		{
			try
			{
				PacketHeader[] columns = result.ft();
				int columnCount = columns.Length;
				writer.WriteByte(165);
				PacketWriter2 infoWriter = new PacketWriter2();

				for (int index = 0; index < columnCount; index++)
				{
					PacketHeader column = columns[index];
					byte status;
					if (column.IsFinal == true)
					{
						status = 8;
					}
					else
					{
						status = 0;
					}
					CommonValues.k(infoWriter, (byte)(index + 1), 1, status);
				}

				CommonValues.k(infoWriter, (byte)(columnCount + 1), 0, 20);
				byte[] info = infoWriter.TakeBuffer();
				writer.WriteInt16(info.Length);
				writer.WriteBytes(info);
				SendBatchPacket(channelIn, 4, writer, false);
			}

			catch (Exception ex)
			{
				throw new DatabaseException(0, StringSplitter.vP(ex));
			}
		}

		/// <summary>
		/// Rebuilds the statement with every clause of the original plus count and offset literals,
		/// then renders it for the configured SQL dialect. For row 12 the callers pass count 1 and
		/// offset 11.
		/// </summary>
		private String BuildPagedQuery(CursorSelectStatement statement, int count, int offset)
		{
			try
			{
				ExpressionList<Expression> selectList = statement.Uf();
				ColumnSet2 source = statement.j();
				ColumnSet2 joinSource = statement.Ux();
				ExpressionList<IndexDefinition> orderBy = statement.MP();
				ExpressionList<ExecutionResult> groupBy = statement.MU();
				ExpressionList<ConnectionContext> tables = statement.A();
				ExpressionList<IdentifierExpression> identifiers = statement.u();
				bool distinct = statement.My();
				ExecutionResult countLiteral = new IdentifierExpression(new TypedLiteral(LiteralType.Integer, String.Concat((object)count)));
				ExecutionResult offsetLiteral = new IdentifierExpression(new TypedLiteral(LiteralType.Integer, String.Concat((object)offset)));
				CursorSelectStatement pagedStatement = new CursorSelectStatement(selectList, source, joinSource, orderBy, groupBy, statement.MM(), tables, identifiers, distinct, countLiteral, offsetLiteral, ((StatementSource)statement).A(), BatchRequest.O());
				String dialect = ConnectorRegistry.Settings.b(SettingKey.SqlDialect);
				NameFormatter formatter = NameFormatter.O(dialect);
				return formatter.jP(pagedStatement);
			}
			catch (Exception ex)
			{
				throw new DatabaseException(0, StringSplitter.vP(ex));
			}
		}

		/// <summary>
		/// Re-runs the statement for count rows from startRow and stores one state per row without
		/// sending anything to the client. currentRow ends on the last loaded row; if no row comes
		/// back, currentRow and rowStates stay unchanged and the caller reports an invalid cursor
		/// state.
		/// </summary>
		private void LoadRowStates(PacketChannel channelIn, int startRow, int count)
		{
			BatchRequest request = BatchRequest.j(statementText, TdsServerInstance.Defaults);

			if ((request.R() is CursorSelectStatement))
			{
				try
				{
					// count is passed as the count and the 1-based startRow is turned into a
					// 0-based offset, as in SendFetchResult.
					String queryText = BuildPagedQuery((CursorSelectStatement)request.R(), count, startRow > 0 ? startRow - 1 : startRow);
					BatchRequest pagedRequest = BatchRequest.j(queryText, TdsServerInstance.Defaults);
					ConnectionContext context = request.b().Ud();
					ConnectionInfo connection = channelIn.dQ(context.g());

					if (connection == null)
					{
						throw new DatabaseException(0, RemotingMessages.FormatMessage("The database '{0}' doesn't exist.", new object[] { context.g() }));
					}

					RowSetReader reader = PrepareStatement(channel, pagedRequest, 0, connection, null);
					int loaded = 0;
					PacketHeader[] columns = reader.GetColumns();

					while (reader.Read())
					{
						SetCurrentRow(startRow + loaded);
						StoreRowState(CreateRowState(reader, columns));
						loaded++;
					}
				}

				catch (Exception ex)
				{
					throw new DatabaseException(0, StringSplitter.vP(ex));
				}
			}
			else
			{
				throw new DatabaseException(0, "Not support TDS Exception");
			}
		}

		/// <summary>
		/// Wraps the name in brackets and doubles any closing bracket, so a]b becomes [a]]b] and
		/// null becomes [].
		/// </summary>
		private static string QuoteIdentifier(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}

		/// <summary>
		/// Ids count up from 1, and when the counter reaches 16777215 it resets and 0 is returned.
		/// So after 16777214 the next call gives 0 and the one after that gives 1.
		/// </summary>
		private static int NextCursorId()
		{
			cursorCounter += 1;

			if (cursorCounter == 16777215)
			{
				cursorCounter = 0;
			}

			return cursorCounter;
		}

		/// <summary>
		/// Runs the request in mode 0 with the given parameters. affectedRows[0] is filled only
		/// when a non-empty array is passed, and failures are rewrapped with code 15.
		/// </summary>
		private void ExecuteNonQuery(BatchRequest request, ConnectionInfo connection, ParameterList<Parameter> parameters, int[] affectedRows)
		{
			try
			{
				IBatchBuilder builder = CreateBuilder(connection, 1, request.E());
				builder.g(0);
				IExecutionHandle handle = builder.Gc(parameters);

				if ((affectedRows != null) && (affectedRows.Length > 0))
				{
					affectedRows[0] = handle.yi();
				}
			}

			catch (Exception ex)
			{
				throw new DatabaseException(15, ExceptionFormatter.u(ex));
			}
		}

		/// <summary>
		/// Entries are keyed by currentRow, so SetCurrentRow must run first; a row fetched again
		/// replaces its earlier state.
		/// </summary>
		private void StoreRowState(CursorState state)
		{
			if (rowStates.Contains(currentRow))
			{
				rowStates.b(currentRow);
			}

			rowStates.A(currentRow, state);
		}

		/// <summary>
		/// Returns null when the current row has no stored state.
		/// </summary>
		private CursorState GetRowState()
		{
			if (rowStates.Contains(currentRow))
			{
				return rowStates.s(currentRow);
			}
			return null;
		}

		private int GetCurrentRow()
		{
			return currentRow;
		}

		private void SetCurrentRow(int row)
		{
			currentRow = row;
		}

		/// <summary>
		/// KeyPredicateState copies the flagged column values in its constructor, so this must be
		/// called while the reader is on the row.
		/// </summary>
		private CursorState CreateRowState(IRowsetResult result, PacketHeader[] columns)
		{
			return new KeyPredicateState(result, columns);
		}
	}
}
