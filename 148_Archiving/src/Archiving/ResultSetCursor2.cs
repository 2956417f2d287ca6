/*
 * Reads a server query result from a packet queue and presents it as a forward-only row cursor.
 * ReadResultHeader takes the first packet of a result (OK, error, local-infile request or column
 * count). ReadColumnDefinitions reads the column packets and the status packet after them.
 * ReadNextRow then pulls one row packet at a time into rowBuffer and indexes its column offsets.
 * GetColumns builds column metadata and one typed reader per column, and ReadBufferValue points
 * those readers at the current row's bytes. The state field and hasMoreRows decide how
 * DrainResults, NextResultSet and IsFinished skip the remaining rows and results.
 */
using System;
using System.Text;
using Archiving;
namespace Archiving
{
	internal class ResultSetCursor2 : CacheReader, IBufferedSource, qr, IByteColumnReader
	{
		private DataValue traceSource;

		private DataValue diagnosticSource;

		/// <summary>
		/// Supplies flags, server encoding, the converter and charsets per collation. The
		/// constructor leaves it null, so Initialize must be called with a registry before any
		/// header or row is read.
		/// </summary>
		protected internal CharsetRegistry connectionInfo;

		/// <summary>
		/// Source of every header, column and row packet. Each consumed row packet is passed back
		/// to WriteChunk before the next one is read.
		/// </summary>
		private PacketQueue packetQueue;

		/// <summary>
		/// Set to 0 after a reset, 1 after a final OK packet, 2 after an error packet and 3 once
		/// column definitions are read. Only state 3 lets ReadNextRow read rows.
		/// </summary>
		private int state;

		/// <summary>
		/// Set to -1 whenever no count applies, including while a row result is active.
		/// </summary>
		protected internal int affectedRows;

		protected internal object lastInsertIdValue;

		protected internal bool isEndOfData;

		private ColumnDefinition2[] parameterColumns;

		private ColumnDefinition2[] resultColumns;

		/// <summary>
		/// Taken from status flag 8 of OK packets, EOF packets and the status packet after column
		/// definitions. ResetState leaves it as it is, so it still tells whether another result
		/// follows.
		/// </summary>
		protected internal bool hasMoreRows;

		/// <summary>
		/// Holds the current row packet plus per-column entries for offset (m), length (d, -1 for
		/// NULL), type (W) and encoding (dyn).
		/// </summary>
		protected internal ColumnBuffer rowBuffer;

		private ColumnDefinition[] columns;

		/// <summary>
		/// Built in parallel with columns, one reader per column. Each reader is reused for every
		/// row by pointing it at the current row's bytes.
		/// </summary>
		private Wqx[] columnReaders;

		private BinlogSession session;

		private bool outputDone;

		/// <summary>
		/// Recorded as the queue's chunk count minus one right after a result's column definitions
		/// are read.
		/// </summary>
		private int columnIndex;

		private bool enableBinary;

		private bool strictMode;

		private bool includeWarnings;

		protected internal ConnectionHandler command;

		/// <summary>
		/// Chooses binary row indexing in ReadNextRow and the raw mode of the readers. Readers copy
		/// it when GetColumns creates them, so set it before columns are built.
		/// </summary>
		private bool buffered;

		/// <summary>
		/// The first ReadResultHeader call always reads. Later calls read only while hasMoreRows is
		/// set and otherwise return -1.
		/// </summary>
		private bool headerRead = false;

		private int fieldIndex = -1;

		/// <summary>
		/// Gives the sizes that CreateColumn uses for numeric and date types. It comes from the
		/// settings when they are an EvdeFenConnection, and is a new TypeMapper(null) otherwise.
		/// </summary>
		private ITypeMapping typeMapping = null;

		public ResultSetCursor2(BinlogSession session, ConnectionHandler handler)
		{
			// Initialize runs with nulls here, so the connection registry and queue must be bound
			// by a later Initialize call.
			this.Initialize(null, null);
			this.session = session;
			this.command = handler;
			bool flag = this.command != null;
			if (flag)
			{
				this.traceSource = this.command.GetTraceSource();
				this.diagnosticSource = this.command.GetDiagnosticSource();
			}
			else
			{
				this.traceSource = null;
				this.diagnosticSource = null;
			}
			this.outputDone = false;
			this.isEndOfData = false;
			this.enableBinary = false;
			this.strictMode = false;
			// A null handler leaves the trace and diagnostic sources null and selects the default
			// type mapper.
			flag = this.command != null && this.command.GetSettings() is EvdeFenConnection;
			if (flag)
			{
				this.typeMapping = ((EvdeFenConnection)this.command.GetSettings()).GetEventSink();
			}
			else
			{
				this.typeMapping = new TypeMapper(null);
			}
		}

		public bool MovePrevious()
		{
			throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("Moving previous is not supported by current cursor.", new object[0]).c(ErrorCode.QueryFailed).b(0).b());
		}

		/// <summary>
		/// Columns are built on the first call. Rows are read only while state is 3 and the end has
		/// not been reached. Otherwise any held row packet is returned to the queue and false is
		/// returned.
		/// </summary>
		public virtual bool ReadNextRow()
		{
			bool flag = this.columns == null;
			if (flag)
			{
				this.GetColumns();
			}
			flag = !this.isEndOfData && this.state == 3;
			bool result;
			if (flag)
			{
				int num = this.resultColumns.Length;
				flag = num > 0;
				if (flag)
				{
					flag = this.rowBuffer.Data != null;
					if (flag)
					{
						// The previous row's packet goes back to the queue and Data is cleared
						// before the next read. This means a failed read leaves no earlier row
						// visible.
						this.packetQueue.WriteChunk(this.rowBuffer.Data);
					}
					this.rowBuffer.Data = null;
					byte[] array = this.packetQueue.ReadChunk(true);
					// With no packet, the length is 0 and the packet type check gets a null array.
					int num2 = (array != null) ? PacketCodec.ReadPacketLength(array) : 0;
					try
					{
						int num3 = PacketProtocol.GetPacketType(array, num2);
						// A 254 packet is read as an EOF status packet. It sets hasMoreRows from
						// flag 8, marks the end of data and returns false.
						flag = num3 != 254;
						if (flag)
						{
							// A type-0 packet goes to ReadRowData only when HasPendingRows is
							// true. Both hooks return false in this class, so type 0 is parsed as
							// a normal row.
							flag = num3 != 0 || !this.HasPendingRows();
							if (!flag)
							{
								result = this.ReadRowData(array);
								return result;
							}
							// A 255 packet is parsed as an error packet. ThrowIfFailed throws, and
							// if it does not, a QueryFailed error carrying the packet's display
							// text is thrown.
							flag = num3 != 255;
							if (flag)
							{
								this.LoadRow(array);
								flag = this.buffered;
								if (flag)
								{
									// Buffered rows are indexed with the column definitions.
									// Otherwise only the column count is passed.
									PacketCodec.IndexBinaryRow(this.rowBuffer, array, num, this.columns);
								}
								else
								{
									PacketCodec.IndexRowBuffer(this.rowBuffer, array, num);
								}
							}
							else
							{
								ErrorPacket errorPacket = PacketCodec.ReadHandshake(new PacketReader(array), this.connectionInfo.GetFlags(), this.connectionInfo.GetServerEncoding());
								errorPacket.ThrowIfFailed();
								throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.QueryFailed, 0, errorPacket.ToDisplayString()));
							}
						}
						else
						{
							StatusPacket statusPacket = new StatusPacket();
							PacketProtocol.ReadEofPacket(array, -1, statusPacket);
							this.hasMoreRows = statusPacket.HasFlag(8);
							this.isEndOfData = true;
							result = false;
							return result;
						}
					}
					catch (ProtocolException ex)
					{
						PacketBuilder builder = new PacketBuilder();
						builder.q(MessageTranslator.Format("Invalid row packet.", new object[0]));
						builder.e(ExceptionFormatter.A(ex));
						throw new LogException("QueryResult", builder.j());
					}
				}
				// With zero result columns no packet is read, Data stays null and the method
				// returns false.
				flag = this.rowBuffer.Data == null;
				result = !flag;
			}
			else
			{
				flag = this.rowBuffer != null && this.rowBuffer.Data != null;
				if (flag)
				{
					this.packetQueue.WriteChunk(this.rowBuffer.Data);
				}
				result = false;
			}
			return result;
		}
		public void SetBuffered(bool value)
		{
			this.buffered = value;
		}

		/// <summary>
		/// Overridable hook. Returning true sends type-0 packets to ReadRowData instead of row
		/// parsing.
		/// </summary>
		protected internal virtual bool HasPendingRows()
		{
			bool result = false;
			return result;
		}

		protected internal virtual bool ReadRowData(byte[] packet)
		{
			bool result = false;
			return result;
		}

		public virtual bool MoveAbsolute(int position)
		{
			throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("Moving absolute is not supported by current cursor.", new object[0]).c(ErrorCode.QueryFailed).b(0).b());
		}

		/// <summary>
		/// Verbose logging is switched off when no further result follows. As a result, the
		/// connection is closed only when more results remain and debug packets, connection and
		/// verbose logging are all still on.
		/// </summary>
		public virtual void CloseCursor()
		{
			this.DrainResults();
			bool flag = !this.hasMoreRows && this.command.IsVerboseLogging();
			if (flag)
			{
				this.command.SetVerboseLogging(false);
			}
			flag = this.command.IsDebugPacketsEnabled() && this.command.IsConnected() && this.command.IsVerboseLogging();
			if (flag)
			{
				this.command.CloseConnection();
			}
		}
		/// <summary>
		/// Reads rows until none remain and swallows any exception from the reads. The per-result
		/// state is reset in every case.
		/// </summary>
		protected internal void DrainResults()
		{
			try
			{
				bool flag;
				do
				{
					flag = this.ReadNextRow();
				}
				while (flag);
			}
			catch (Exception)
			{
			}
			this.ResetState();
		}

		/// <summary>
		/// Keeps draining and reading headers while another result follows and the header returns
		/// 0. This skips every later row result as well as the current one.
		/// </summary>
		public void NextResultSet()
		{
			bool flag;
			do
			{
				this.DrainResults();
				flag = (this.hasMoreRows && this.ReadResultHeader() == 0);
			}
			while (flag);
			flag = (this.command.IsDebugPacketsEnabled() && this.command.IsConnected() && this.command.IsVerboseLogging());
			if (flag)
			{
				this.command.CloseConnection();
			}
		}
		/// <summary>
		/// Builds columns once per result. ReadResultHeader sets columns to null when a new result
		/// starts, so they are rebuilt for it.
		/// </summary>
		public virtual ColumnDefinition[] GetColumns()
		{
			bool flag = this.columns == null;
			ColumnDefinition[] result;
			if (flag)
			{
				int num = this.GetColumnCount();
				flag = (num > 0);
				if (flag)
				{
					this.columns = new ColumnMetadata[num];
					this.columnReaders = new Wqx[num];
					ConnectionSettings settings = new ConnectionSettings();
					for (int i = 0; i < num; i++)
					{
						ColumnDefinition2 definition = this.resultColumns[i];
						ColumnMetadata column = this.CreateColumn(settings, i, definition);
						this.columns[i] = column;
						CharsetInfo charset = this.connectionInfo.GetCharsetForCollation(definition.CharacterSet, definition.ColumnType);
						this.columnReaders[i] = this.CreateReader(column, charset);
					}
				}
			}
			result = this.columns;
			return result;
		}
		/// <summary>
		/// Picks a reader from the column type code returned by Precision(). The IsUnsigned
		/// property stored by CreateColumn widens some types: code 14 gives an unsigned
		/// IntColumnReader when IsUnsigned is "true" and a TinyIntColumnReader otherwise.
		/// </summary>
		private Wqx CreateReader(ColumnMetadata column, CharsetInfo charset)
		{
			Wqx reader;
			// CreateColumn writes IsUnsigned as "false" for every column when ReportSignedTypes is
			// on, so in that case every column here gets its signed reader.
			bool flag = StringUtil.Nu("true", column.LookupValue("IsUnsigned"));
			switch (column.Precision())
			{
			case 2:
				reader = new TinyIntColumnReader(charset.GetServerCharsetName(), column, this.traceSource);
				((TinyIntColumnReader)reader).SetRaw(this.buffered);
				break;
			case 18:
				reader = new SmallIntColumnReader(charset.GetServerCharsetName(), column, this.traceSource);
				((SmallIntColumnReader)reader).SetRaw(this.buffered);
				break;
			case 19:
				reader = new IntColumnReader(charset.GetServerCharsetName(), column, this.traceSource, flag);
				((IntColumnReader)reader).SetRaw(this.buffered);
				break;
			case 20:
				reader = new BigIntColumnReader(charset.GetServerCharsetName(), column, this.traceSource, flag);
				((BigIntColumnReader)reader).SetRaw(this.buffered);
				break;
			case 14:
				if (flag)
				{
					reader = new IntColumnReader(charset.GetServerCharsetName(), column, this.traceSource, true);
					((IntColumnReader)reader).SetRaw(this.buffered);
				}
				else
				{
					reader = new TinyIntColumnReader(charset.GetServerCharsetName(), column, this.traceSource);
					((TinyIntColumnReader)reader).SetRaw(this.buffered);
				}
				break;
			case 10:
				if (flag)
				{
					reader = new IntColumnReader(charset.GetServerCharsetName(), column, this.traceSource, true);
					((IntColumnReader)reader).SetRaw(this.buffered);
				}
				else
				{
					reader = new SmallIntColumnReader(charset.GetServerCharsetName(), column, this.traceSource);
					((SmallIntColumnReader)reader).SetRaw(this.buffered);
				}
				break;
			case 11:
				if (flag)
				{
					reader = new BigIntColumnReader(charset.GetServerCharsetName(), column, this.traceSource, true);
					((BigIntColumnReader)reader).SetRaw(this.buffered);
				}
				else
				{
					reader = new IntColumnReader(charset.GetServerCharsetName(), column, this.traceSource, false);
					((IntColumnReader)reader).SetRaw(this.buffered);
				}
				break;
			case 12:
				// For code 12, a BIT system type gets a WzU reader whatever the unsigned flag.
				// Otherwise unsigned columns get a FixedStringColumnReader and signed ones a
				// BigIntColumnReader.
				if (StringUtil.Nu("BIT", column.LookupValue("SystemDataType")))
				{
					reader = new WzU(charset.GetEncoding(), column, this.traceSource);
				}
				else
				{
					if (flag)
					{
						reader = new FixedStringColumnReader(charset.GetEncoding(), column, this.traceSource, true);
					}
					else
					{
						reader = new BigIntColumnReader(charset.GetServerCharsetName(), column, this.traceSource, false);
						((BigIntColumnReader)reader).SetRaw(this.buffered);
					}
				}
				break;
			case 7:
				reader = new FixedStringColumnReader(charset.GetEncoding(), column, this.traceSource, false);
				break;
			case 8:
				reader = new ByteStringColumnReader(charset.GetEncoding(), column, this.traceSource, this.diagnosticSource);
				((ByteStringColumnReader)reader).SetRaw(this.buffered);
				break;
			case 15:
				reader = new BlobStringColumnReader(charset.GetEncoding(), column, this.traceSource, this.diagnosticSource);
				((BlobStringColumnReader)reader).SetRaw(this.buffered);
				break;
			case 5:
				reader = new DateColumnReader(charset.GetEncoding(), column, this.traceSource, this.enableBinary, this.strictMode);
				((DateColumnReader)reader).SetRaw(this.buffered);
				break;
			case 6:
			{
				string text = StringUtil.No(column.LookupValue("MySQLProviderType"), "");
				// The last DateTimeColumnReader flag is true only when the MySQLProviderType
				// property is the text "7" or "17".
				bool flag2 = text.Equals("" + 7) || text.Equals("" + 17);
				reader = new DateTimeColumnReader(charset.GetEncoding(), column, this.traceSource, this.enableBinary, this.strictMode, flag2, this.connectionInfo.GetConverter());
				((DateTimeColumnReader)reader).SetRaw(this.buffered);
				break;
			}
			case 17:
				reader = new WzT(charset.GetEncoding(), column, this.traceSource);
				((WzT)reader).O(this.buffered);
				break;
			case 1:
				reader = new WzU(charset.GetEncoding(), column, this.traceSource);
				break;
			default:
				// Unlisted codes get a WzU reader when MySQLProviderType is "16" and a
				// StringColumnReader otherwise.
				if (StringUtil.Nu("" + 16, column.LookupValue("MySQLProviderType")))
				{
					reader = new WzU(charset.GetEncoding(), column, this.traceSource);
				}
				else
				{
					reader = new StringColumnReader(charset.GetEncoding(), column, this.traceSource);
				}
				break;
			}
			return reader;
		}
		/// <summary>
		/// Reads the column's type code and unsigned flag from its metadata and passes both to
		/// ReadTypedValue.
		/// </summary>
		public virtual object GetValue(int index)
		{
			ColumnDefinition column = this.columns[index];
			int type = column.Precision();
			bool isUnsigned = this.IsUnsignedColumn(column);
			if (this.connectionInfo.IsReadOnly() && type == 1)
			{
				string value = column.LookupValue("MySQLProviderType");
				if (value != null)
				{
					int num = StringUtil.Nc(value, -1);
					if (num == 249)
					{
						type = 1;
					}
					else
					{
						if (num == 250 || num == 251)
						{
							type = 1;
						}
					}
				}
			}
			return this.GetTypedValue(index, type, isUnsigned);
		}
		public virtual object GetValueAt(int index, int type)
		{
			object result = this.ReadValue(index, type);
			return result;
		}
		public object GetTypedValue(int index, int type, bool isUnsigned)
		{
			object result = this.ReadTypedValue(index, type, isUnsigned);
			return result;
		}
		public virtual int GetColumnCount()
		{
			int result = (this.resultColumns != null) ? this.resultColumns.Length : 0;
			return result;
		}
		public void SetFieldIndex(int index)
		{
			this.fieldIndex = index;
		}

		public int GetFieldIndex()
		{
			int result = this.fieldIndex;
			return result;
		}
		public virtual int GetRowsAffected()
		{
			int result = this.affectedRows;
			return result;
		}

		public virtual void OnStatusChanged(CreateProvider status)
		{
		}

		public object GetLastInsertId()
		{
			object result = this.lastInsertIdValue;
			return result;
		}
		/// <summary>
		/// Binds the registry and queue and resets per-result state. Unlike ResetState, it also
		/// clears hasMoreRows.
		/// </summary>
		public virtual void Initialize(CharsetRegistry registry, PacketQueue queue)
		{
			this.connectionInfo = registry;
			this.packetQueue = queue;
			this.state = 0;
			this.hasMoreRows = false;
			this.affectedRows = -1;
			this.lastInsertIdValue = null;
			this.parameterColumns = new ColumnDefinition2[0];
			this.resultColumns = new ColumnDefinition2[0];
			this.rowBuffer = new ColumnBuffer();
			this.columnIndex = 0;
		}
		/// <summary>
		/// Leaves hasMoreRows, headerRead and columns untouched, so NextResultSet can still see
		/// whether another result follows.
		/// </summary>
		private void ResetState()
		{
			this.state = 0;
			this.lastInsertIdValue = null;
			this.affectedRows = -1;
			this.parameterColumns = new ColumnDefinition2[0];
			this.resultColumns = new ColumnDefinition2[0];
			this.rowBuffer = new ColumnBuffer();
			this.columnIndex = 0;
		}
		public bool HasResultSet()
		{
			bool result = this.state == 1;
			return result;
		}
		/// <summary>
		/// Closes the cursor, then returns true only when another result was flagged and its header
		/// returned 0. Failures are wrapped with QueryFailed.
		/// </summary>
		public bool IsFinished()
		{
			bool result;
			try
			{
				this.CloseCursor();
				result = (this.hasMoreRows && this.ReadResultHeader() == 0);
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.QueryFailed);
			}
			return result;
		}
		public virtual bool SupportsReset()
		{
			bool result = false;
			return result;
		}

		public bool IsOutputDone()
		{
			bool result = this.outputDone;
			return result;
		}
		public int GetPacketSize()
		{
			byte[] packet = this.packetQueue.TakeChunk(true, true);
			int num = (packet != null) ? packet.Length : 0;
			// A missing packet gives length 0 for the length-encoded read.
			int result = PacketProtocol.ReadLengthEncodedInteger(packet, num);
			return result;
		}
		/// <summary>
		/// Returns -1 when there is nothing to read. An OK packet without the more-results flag
		/// returns state 1 at once. An OK packet with the flag sets outputDone and loops to read
		/// the next packet. A column count returns 0, or 4 when outputDone is set and
		/// HasMoreResults is true.
		/// </summary>
		public virtual int ReadResultHeader()
		{
			bool flag = !this.headerRead || this.hasMoreRows;
			int result;
			if (flag)
			{
				this.headerRead = true;
				this.state = 0;
				this.outputDone = false;
				int num;
				while (true)
				{
					byte[] array = this.packetQueue.ReadChunk(true);
					// Reads the packet as a length-encoded value: 0 means OK, 255 error, 251 a
					// local-infile request, and any other value is taken as the column count.
					num = PacketProtocol.ReadLengthEncodedInteger(array, -1);
					bool flag2 = num == 0;
					if (flag2)
					{
						OkPacket okPacket = PacketCodec.ReadOkPacket(new PacketReader(array), this.connectionInfo.GetFlags(), this.connectionInfo.GetServerEncoding());
						this.state = 1;
						// affectedRows takes okPacket.GetFieldCount(). lastInsertIdValue takes
						// GetAffectedRows() only when it is above 0 and null otherwise.
						this.affectedRows = okPacket.GetFieldCount();
						long num2 = okPacket.GetAffectedRows();
						flag2 = (num2 > 0L);
						if (flag2)
						{
							this.lastInsertIdValue = num2;
						}
						else
						{
							this.lastInsertIdValue = null;
						}
						this.hasMoreRows = okPacket.HasStatusFlag(8);
						flag2 = !this.hasMoreRows;
						if (flag2)
						{
							result = this.state;
							return result;
						}
						this.outputDone = true;
					}
					else
					{
						flag2 = (num == 255);
						if (flag2)
						{
							this.state = 2;
							ErrorPacket errorPacket;
							try
							{
								errorPacket = PacketCodec.ReadHandshake(new PacketReader(array), this.connectionInfo.GetFlags(), this.connectionInfo.GetServerEncoding());
								errorPacket.ThrowIfFailed();
							}
							catch (ProtocolException ex)
							{
								throw new LogException("QueryResult", ErrorDefinition.GetMessage(ex));
							}
							this.hasMoreRows = false;
							throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.QueryFailed, 0, errorPacket.ToDisplayString()));
						}
						flag2 = (num == 251);
						if (flag2)
						{
							this.hasMoreRows = false;
							string message = "The packet '{0}' is not supported.";
							object[] array2 = new object[1];
							array2[0] = "Protocol::LOCAL_INFILE_Data";
							throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException(message, array2).c(ErrorCode.QueryFailed).b(0).b());
						}
						break;
					}
				}
				// Any count that is not positive by this point is rejected as an invalid column
				// count.
				flag = (num > 0);
				if (flag)
				{
					this.resultColumns = this.ReadColumnDefinitions(num);
					// A new result drops the previous row layout and columns, so both are rebuilt
					// for the new column set.
					this.rowBuffer.Release();
					this.columns = null;
					this.state = 3;
					this.affectedRows = -1;
					this.columnIndex = this.packetQueue.GetChunks().Count - 1;
				}
				else
				{
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("Invalid column count.", new object[0]).c(ErrorCode.ProtocolError).f());
				}
				this.isEndOfData = false;
				flag = this.outputDone;
				if (flag)
				{
					flag = this.HasMoreResults();
					if (flag)
					{
						result = 4;
					}
					else
					{
						// State is always 3 here, so without HasMoreResults the result is 0.
						flag = (this.state == 3);
						if (flag)
						{
							result = 0;
						}
						else
						{
							result = -1;
						}
					}
				}
				else
				{
					result = 0;
				}
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public int GetColumnIndex()
		{
			int result = this.columnIndex;
			return result;
		}
		/// <summary>
		/// Reads the parameter definitions and then the result definitions from the queue, one
		/// after the other. Each non-empty group also takes its trailing status packet and updates
		/// hasMoreRows.
		/// </summary>
		public void SetColumnRanges(int parameterCount, int columnCount)
		{
			this.parameterColumns = this.ReadColumnDefinitions(parameterCount);
			this.resultColumns = this.ReadColumnDefinitions(columnCount);
			this.rowBuffer.Release();
		}
		public void SetEnableBinary(bool value)
		{
			this.enableBinary = value;
		}

		public void SetStrictMode(bool value)
		{
			this.strictMode = value;
		}
		public void SetIncludeWarnings(bool value)
		{
			this.includeWarnings = value;
		}
		protected internal virtual bool HasMoreResults()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Ignores the index and returns true only for type 16.
		/// </summary>
		public bool HasFlag(int index, int type)
		{
			bool result = 16 == type;
			return result;
		}
		/// <summary>
		/// Always returns true. A NULL column (length -1) gives null data, with the offset and
		/// length passed through unchanged.
		/// </summary>
		public bool TryGetBuffer(int index, out byte[] data, out int offset, out int length, out Encoding encoding)
		{
			ColumnInfo2 info = this.rowBuffer.Columns[index];
			encoding = info.dyn;
			data = ((info.d != -1) ? this.rowBuffer.Data : null);
			offset = info.m;
			length = info.d;
			return true;
		}
		/// <summary>
		/// Builds metadata from a column definition. num is the mapped database type, num2 the
		/// length, num4 a derived size and num3 the decimals, with each adjusted per column type.
		/// </summary>
		private ColumnMetadata CreateColumn(ConnectionSettings settings, int index, ColumnDefinition2 definition)
		{
			string columnName = definition.OriginalColumnName;

			string text;
			string text2;
			// Depending on the schema setting, the original column name goes into either the
			// second or the third metadata argument. The other gets null or an empty string.
			bool flag = PacketProtocol.IsDatabaseSchema(this.command.GetSettings());
			if (flag)
			{
				text = null;
				text2 = columnName;
			}
			else
			{
				text = columnName;
				text2 = "";
			}
			string originalTable = definition.OriginalTableName;
			string table = definition.TableName;
			string text3 = definition.DatabaseName;
			string catalog = definition.CatalogName;
			// When StringUtil.lS holds for the database name, the catalog name is used instead.
			flag = StringUtil.lS(text3);
			if (flag)
			{
				text3 = catalog;
			}
			CharsetInfo charset = definition.Charset();
			string name = StringUtil.No(this.command.GetSettings().GetStringSetting("TinyInt1Type"), "TINYINT");
			int num = PacketCodec.GetDbTypeFromSql(definition.ColumnType, definition.ColumnLength, definition.IsUnsigned(), definition.IsBinary(), name);
			// Column type 13 is mapped to type 10 when the YearIsDateType setting, read with
			// default true, is false.
			flag = (definition.ColumnType == 13 && !StringUtil.NR(this.command.GetSettings().GetStringSetting("YearIsDateType"), true));
			if (flag)
			{
				num = 10;
			}
			int num2 = definition.ColumnLength;
			int num4;
			int num3 = 0;
			switch (definition.ColumnType)
			{
			case 1:
			case 2:
			case 3:
			case 8:
			case 9:
				num3 = 0;
				num4 = this.typeMapping.L(num);
				num2 = this.typeMapping.q(num);
				break;
			case 0:
			case 246:
				// num4 is the length minus one, and minus one more for signed columns. For
				// example, length 10 gives 8 when signed and 9 when unsigned.
				num4 = num2;
				flag = !definition.IsUnsigned();
				if (flag)
				{
					num4--;
				}
				num4--;
				num3 = definition.Decimals;
				num2 = this.typeMapping.q(num);
				break;
			case 4:
			case 5:
				num4 = this.typeMapping.L(num);
				num3 = this.typeMapping.s(num);
				// Decimals of 31 or more become -1.
				flag = (num3 >= 31);
				if (flag)
				{
					num3 = -1;
				}
				num2 = this.typeMapping.q(num);
				break;
			case 16:
				flag = (num2 == 1);
				if (flag)
				{
					num2 = this.typeMapping.q(3);
				}
				num4 = num2;
				num3 = 0;
				break;
			case 15:
			case 247:
			case 248:
			case 253:
			case 254:
				// Lengths are converted from bytes to characters, so 300 bytes with a maximum char
				// length of 4 gives 75.
				num2 /= charset.GetMaxCharLength();
				num4 = num2;
				break;
			case 7:
			case 10:
			case 11:
			case 12:
			case 13:
			case 17:
			case 18:
			case 19:
				num4 = num2;
				num3 = definition.Decimals;
				break;
			case 252:
				// A negative length is raised to int.MaxValue. Binary or blob columns keep the
				// byte length, and others are divided by the maximum char length.
				flag = (num2 < 0);
				if (flag)
				{
					num2 = 2147483647;
				}
				flag = (definition.IsBinary() || definition.IsBlob());
				if (flag)
				{
					num4 = num2;
				}
				else
				{
					num2 /= charset.GetMaxCharLength();
					num4 = num2;
				}
				num3 = 0;
				break;
			case 249:
				flag = (num2 < 0);
				if (flag)
				{
					num2 = 255;
				}
				num4 = num2;
				num3 = 0;
				break;
			case 250:
				flag = (num2 < 0);
				if (flag)
				{
					num2 = 16777215;
				}
				num4 = num2;
				num3 = 0;
				break;
			case 251:
				flag = (num2 < 0);
				if (flag)
				{
					num2 = 2147483647;
				}
				num4 = num2;
				num3 = 0;
				break;
			case 255:
				num4 = num2 = 25;
				num3 = -1;
				break;
			case 245:
				num4 = (num2 = -1);
				num3 = 0;
				break;
			default:
				num4 = num2;
				num3 = 0;
				break;
			}
			ItemList2<string> properties = new ItemList2<string>();
			string value2 = PacketCodec.GetSqlTypeName(definition.ColumnType, definition.ColumnLength, definition.IsUnsigned(), definition.IsBinary(), definition.Flags);
			properties.Add("SystemDataType");
			properties.Add(value2);
			properties.Add("IsUnsigned");
			// When ReportSignedTypes is on, unsigned columns are reported with IsUnsigned "false".
			bool flag2 = StringUtil.NR(this.command.GetSettings().GetStringSetting("ReportSignedTypes"), false);
			properties.Add(definition.IsUnsigned() ? (flag2 ? "false" : "true") : "false");
			properties.Add("MySQLProviderType");
			properties.Add("" + definition.GetMappedType());
			// Nullability is the negation of IsNotNull, and HasNoDefault fills two of the flag
			// arguments.
			ColumnMetadata value = new ColumnMetadata(index, text, text2, originalTable, table, text3, catalog, num, 0, num2, num4, num3, false, false, false, !definition.IsNotNull(), definition.HasNoDefault(), definition.IsPrimaryKey(), definition.HasNoDefault(), null, null, properties);
			return value;
		}

		protected internal object ReadValue(int index, int type)
		{
			object result = this.ReadFromBuffer(this.rowBuffer, index, type);
			return result;
		}
		protected internal object ReadTypedValue(int index, int type, bool isUnsigned)
		{
			object result = this.ReadBufferValue(this.rowBuffer, index, type, isUnsigned);
			return result;
		}
		protected internal object ReadFromBuffer(ColumnBuffer buffer, int index, int type)
		{
			object result = this.ReadBufferValue(buffer, index, type, false);
			return result;
		}
		/// <summary>
		/// Type 1 with a negative length returns null without touching the reader. Types 10 and 14
		/// become 10 when YearIsDateType is false. Type 3 is read as a string and converted through
		/// traceSource.iW.
		/// </summary>
		protected internal object ReadBufferValue(ColumnBuffer buffer, int index, int type, bool isUnsigned)
		{
			ColumnInfo2 info = buffer.Columns[index];
			Wqx reader = this.columnReaders[index];
			bool flag = type == 1;
			if (flag)
			{
				flag = (info.d < 0);
				if (flag)
				{
					object result = null;
					return result;
				}
			}
			int length = info.d;
			int offset = info.m;
			int num = -1;
			int num2 = type;
			switch (num2)
			{
			case 10:
			case 14:
				flag = !StringUtil.NR(this.command.GetSettings().GetStringSetting("YearIsDateType"), true);
				if (flag)
				{
					type = 10;
				}
				break;
			case 3:
			{
				string text = this.ReadString(buffer, type, info);
				try
				{
					return this.traceSource.iW(text, type, num);
				}
				catch (Exception)
				{
					// If traceSource.iW throws for any reason, the result is a bool saying whether
					// the string was non-null.
					return text != null;
				}
			}
			}
			// The column's shared reader is reset and pointed at this row's slice before it
			// decodes the value.
			reader.Reset();
			reader.SetBuffer(buffer.Data, offset, length);
			return reader.ReadValue(type);
		}
		/// <summary>
		/// Returns null for type 1 and for NULL columns. For column type 16 the value comes from
		/// IPacketReader.q, and for other types it is decoded with the column's encoding.
		/// </summary>
		private string ReadString(ColumnBuffer buffer, int type, ColumnInfo2 info)
		{
			string result = null;
			bool flag = type != 1;
			if (flag)
			{
				flag = (info.d > -1);
				if (flag)
				{
					if (16 == info.W)
					{
						result = "" + IPacketReader.q(buffer.Data, info.m, info.d);
					}
					else
					{
						flag = (12 == info.W || 7 == info.W);
						if (flag)
						{
							result = info.dyn.GetString(buffer.Data, info.m, info.d);
						}
						else
						{
							result = info.dyn.GetString(buffer.Data, info.m, info.d);
						}
					}
				}
				flag = (result == null && !(12 == info.W || 7 == info.W));
				if (flag)
				{
					return null;
				}
			}
			return result;
		}
		/// <summary>
		/// Reads one packet per column and throws on an empty packet or an unsupported charset. A
		/// count of 0 reads no packets and returns an empty array.
		/// </summary>
		private ColumnDefinition2[] ReadColumnDefinitions(int count)
		{
			ItemList2<ColumnDefinition2> definitions = new ItemList2<ColumnDefinition2>();
			Encoding encoding = this.connectionInfo.GetServerEncoding();
			for (int i = 0; i < count; i++)
			{
				byte[] array = this.packetQueue.ReadChunk(true);
				int num = (array != null) ? array.Length : 0;
				bool empty = num == 0;
				if (empty)
				{
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("No expected response packet from server.", new object[0]).c(ErrorCode.ProtocolError).f());
				}
				IPacketReader reader = new PacketReader(array);
				ColumnDefinition2 definition = PacketCodec.ReadColumnDefinition(reader, encoding, false);
				CharsetInfo charset = this.connectionInfo.GetCharsetForCollation(definition.CharacterSet, definition.ColumnType);
				empty = (charset == null);
				if (empty)
				{
					string message = "The Charset {0} is not supported";
					object[] array2 = new object[1];
					array2[0] = definition.CharacterSet;
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException(message, array2).c(ErrorCode.ProtocolError).f());
				}
				definition.Charset(charset);
				definitions.Add(definition);
			}
			bool flag = (count > 0);
			if (flag)
			{
				byte[] array = this.packetQueue.ReadChunk(true);
				int num = (array != null) ? array.Length : 0;
				StatusPacket statusPacket = new StatusPacket();
				PacketProtocol.ReadEofPacket(array, num, statusPacket);
				// After the definitions, the status packet's flag 8 decides whether another result
				// follows.
				this.hasMoreRows = ((statusPacket.GetFlags() & 8) > 0);
			}
			ColumnDefinition2[] result = definitions.ToTypedArray(typeof(ColumnDefinition2));
			return result;
		}
		/// <summary>
		/// Per-column type and encoding entries are filled only while the buffer is empty, so they
		/// are built once per result. Columns without a charset use the server encoding.
		/// </summary>
		private void LoadRow(byte[] packet)
		{
			this.rowBuffer.Data = packet;
			bool flag = this.rowBuffer.IsEmpty();
			if (flag)
			{
				this.rowBuffer.Allocate(this.resultColumns.Length);
				Encoding encoding = this.connectionInfo.GetServerEncoding();
				for (int i = 0; i < this.resultColumns.Length; i++)
				{
					ColumnDefinition2 definition = this.resultColumns[i];
					ColumnInfo2 info = this.rowBuffer.Columns[i];
					info.W = definition.ColumnType;
					CharsetInfo charset = definition.Charset();
					flag = (charset == null);
					if (flag)
					{
						info.dyn = encoding;
					}
					else
					{
						info.dyn = charset.GetEncoding();
					}
				}
			}
		}
		private bool IsUnsignedColumn(ColumnDefinition column)
		{
			// A null column counts as signed, and so does a missing IsUnsigned value, through the
			// false default.
			bool result = column != null && StringUtil.NR(column.LookupValue("IsUnsigned"), false);
			return result;
		}
	}
}
