/*
 * Runs SQL text and batches over an open protocol session that is reached through the connection
 * object given to Initialize. Parameters are collected in call order. BuildSql then puts them into
 * the statement text, by position for '?' markers or by name, escaping quoted values.
 * ExecuteStatement encodes and sends the result, answers any local-file request from the server,
 * and then either hands the response queue to a cursor or checks the reply for an error. Dispatch
 * routes each batch to one of three executors, which record a count or an error per row and close
 * any prepared statement. Initialize must run before any execution, because connection, sql and
 * tracer are set only there.
 */
using System;
using System.Text;
using System.Data;

namespace Archiving
{
internal class StatementExecutor
	{
	//Create and initial variables.
	public StatementExecutor()
		{
		// Starts with an empty parameter list so AddParameter can append without a null check.
		parameterList = new ItemList2<QueryParameter2>();
		}

	//this method is called by the connection class to initialize the statement
	public void Initialize(CharsetRegistry oConnectionFb, string sql_cmd, TraceWriter oTraceLogger)
		{
		// Every later call reads the session, charsets and flags through this object, so
		// Initialize must run before Execute, Prepare or any batch.
		connection = oConnectionFb;
		// The tracer is kept only when logging is enabled, so elsewhere a single null check is
		// enough to skip all trace writes.
		if ((oTraceLogger != null) && oTraceLogger.IsEnabled())
			{
			tracer = oTraceLogger;
			}
		else
			{
			tracer = null;
			}
		sql = sql_cmd;
		// Clearing the resolved text keeps SQL from a previous statement out of this one; BuildSql
		// refills it at execution.
		sqlBuilder.Clear();
		}

	/// <summary>
	/// Entries are stored in call order, and BuildSql binds each '?' marker to the next stored
	/// entry in that order, so the calls must follow the order of the markers.
	/// </summary>
	public virtual void AddParameter(int iDirection, int xsqltype, string strName, string strValue)
		{
		QueryParameter2 oParameter = new QueryParameter2(strName, iDirection, xsqltype, strValue);
		parameterList.Add(oParameter);
		}

	/// <summary>
	/// Adds a name-only entry, the same kind BuildSql creates for an unknown name on a read-only
	/// connection; a placeholder's name is written into the SQL in place of a value.
	/// </summary>
	public void AddPlaceholder(string strName)
		{
		QueryParameter2 oParameter = new QueryParameter2(strName);
		parameterList.Add(oParameter);
		}

	public virtual void ExecuteStatement(ResultSetCursor2 oRecordset, bool oAutoCommmit)
		{
		if (tracer != null)
			{
			tracer.Write(2, "Statement", "Execute");
			tracer.Write(3, "SQL", sql);
			}
		
		// A missing session means the connection is not open, so the call fails before any SQL is
		// built.
		ProtocolSession2 oDataStream = connection.GetConnection();
		if (oDataStream == null)
			{
			throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The connection is not open.", new object[0]).WithCode(ErrorCode.ConnectionClosed).Build());
			}
		CharsetInfo oEncoding = connection.GetClientCharset();
		try
			{
			ByteWriter oByteArrayBuilder = new ByteWriter();
			// BuildSql writes the resolved text into sqlBuilder, which is then replaced by its
			// encoded form; both the sent command and the local-file name check below read that
			// final text.
			BuildSql(oAutoCommmit);
			sqlBuilder.Assign(SqlEncoder.Encode(sqlBuilder.GetText()));
			if (tracer != null)
				{
				tracer.Write(3, "Resolved SQL", sqlBuilder.GetText());
				}
			// A binlog download cursor gets a dump command built from the parameter list instead
			// of the SQL text; every other case, including a null cursor, sends the query text.
			if (oRecordset is BinlogDownloader)
				{
				PacketProtocol.WriteBinlogDumpCommand(parameterList, oEncoding, oByteArrayBuilder);
				}
			else
				{
				PacketProtocol.WriteQueryCommand(sqlBuilder.GetText(), oEncoding, oByteArrayBuilder);
				}
			oDataStream.ResetAndRead(oByteArrayBuilder.BuildRecord(0), true);

			// The loop runs once per response while HasMoreResults reports more, and it stops as
			// soon as a cursor takes over the queue.
			bool flag = true;
			while (flag)
				{
				PacketQueue receiveQueue = oDataStream.GetCurrentReader();
				byte[] receiveBuf = receiveQueue.TakeChunk(true, true);
				int responseBufferSize = receiveBuf.Length;
				flag = PacketProtocol.HasMoreResults(receiveBuf, responseBufferSize);
				if (PacketProtocol.GetPacketType(receiveBuf, responseBufferSize) == (byte)0xFB)    // Local InFile request
					{
					receiveQueue.ReadChunk(true);
					PacketReader byteArrayBuilder = new PacketReader(receiveBuf);
					// Request InFile content from client by sending the filename and wait for client's response which must end with empty packet
					byteArrayBuilder.Skip(5);
					// The file name follows the 4-byte header, whose last byte is the sequence
					// number used below, and one more byte; it is read with the server encoding.
					string fileName = PacketCodec.ReadStringWithLength(byteArrayBuilder, connection.GetServerEncoding());
					string sentSql = sqlBuilder.GetText();
					// A file is sent only if the resolved SQL contains its name, either as is or
					// in escaped form; a blank name, or a name that appears nowhere in the
					// statement, is refused.
					if (StringUtil.IsBlank(fileName) || (sentSql.IndexOf(fileName, StringComparison.Ordinal) < 0 && sentSql.IndexOf(this.EscapeString(fileName), StringComparison.Ordinal) < 0))
						{
						// refuse a file the statement does not name: send the empty packet and read the server's reply
						oDataStream.ResetAndRead(new byte[]{0x00, 0x00, 0x00, (byte)(receiveBuf[3] + 1)}, true);
						// The server's reply to the empty packet is read before throwing, so it is
						// not left pending in the session.
						oDataStream.GetCurrentReader().ReadChunk(true);
						throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The server requested a local file that the statement does not name.", new object[0]).WithCode(ErrorCode.ExecutionError).Build());
						}
					ByteBlob inputStream = null;
					try
						{
						// try to open selected file
						inputStream = new CompressionStream(fileName);
						// Send content packets
						byte packetSeqNumber = receiveBuf[3];
						// The buffer holds a 4-byte header plus at most 1048564 payload bytes and
						// is smaller for small files: a 10-byte file gives a 14-byte buffer, and
						// anything over 1048564 bytes gives 1048568.
						byte[] buf = new byte[(inputStream.GetLength()) > 1048564 ? 1048568 : inputStream.GetLength() + 4];
						int read;
						while ((read = inputStream.Read(buf, 4, buf.Length - 4)) > 0)
							{
							// write length header
							if (read < 1048564)
								{
								// The payload length is written little-endian into the first three
								// bytes, and the sequence number keeps counting up from the
								// server's request, wrapping as a byte.
								buf[0] = (byte)(read & 0xff);
								buf[1] = (byte)((read >> 8) & 0xff);
								buf[2] = (byte)((read >> 16) & 0xff);
								buf[3] = ++packetSeqNumber;
								// A short final read would leave stale bytes at the end of the
								// buffer, so only the header and the bytes actually read are
								// copied out and sent.
								if (read + 4 != buf.Length)
									{
									byte[] tobesent = new byte[read + 4];
									Clock.Copy(buf, 0, tobesent, 0, tobesent.Length);
									oDataStream.ResetAndRead(tobesent, false);
									}
								else
									{
									oDataStream.ResetAndRead(buf, false);
									}
								}
							else
								{
								// Reached only when a read filled the whole payload area, that is
								// 1048564 bytes; F4 FF 0F is that length in the same little-endian
								// layout as above.
								buf[0] = (byte)0xF4;
								buf[1] = (byte)0xFF;
								buf[2] = (byte)0x0F;
								buf[3] = ++packetSeqNumber;
								oDataStream.ResetAndRead(buf, false);
								}
							}
						//send empty packet for data termination
						byte[] emptyPacket = new byte[]{0x00, 0x00, 0x00, ++packetSeqNumber};
						// Unlike the data packets, this send waits for the server, whose final
						// reply is then taken from the current reader.
						oDataStream.ResetAndRead(emptyPacket, true);
						//read server final response
						receiveQueue = oDataStream.GetCurrentReader();
						}
					finally
						{
						// The file is closed even when sending fails; the null check covers a
						// failure while opening it.
						inputStream?.Close();
						}
					}
				// With a cursor, the cursor takes over the queue and the loop ends whatever
				// results remain; without one, each response is checked for an error packet.
				if (oRecordset != null)
					{
					flag = false;
					oRecordset.Initialize(connection, receiveQueue);
					}
				else
					{
					byte[] error = receiveQueue.ReadChunk(true);
					int error_cmd = PacketProtocol.GetPacketType(error, error.Length);
					//the first byte determine wither it's error packet or not.
					if (error_cmd == 0)
						{
						//It's an ok packet, do nothing
						}
					else if (error_cmd == 255)
						{
						// ThrowIfFailed gets the first chance to throw; if it does not, a generic
						// execution error carrying the server message is thrown.
						ErrorPacket oErrPack = PacketCodec.ReadHandshake(new PacketReader(error), connection.GetFlags(), connection.GetServerEncoding());
						oErrPack.ThrowIfFailed();
						throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.ExecutionError, 0, oErrPack.GetErrorMessage()));
						}
					}
				}
			}
		catch (ProtocolException e)
			{
			throw ExceptionFactory.WrapException(e);
			}
		}

	/// <summary>
	/// Callers must pass a non-null cursor, since ExecuteAndClose reads its result header right
	/// after execution.
	/// </summary>
	public void Execute(ResultSetCursor2 oRecordset)
		{
		ExecuteAndClose(oRecordset, false);
		}

	public void ExecuteAndClose(ResultSetCursor2 oRecordset, bool oAutoCommmit)
		{
		ExecuteStatement(oRecordset, oAutoCommmit);
		oRecordset.ReadResultHeader();
		}

	/// <summary>
	/// The type tests run in order, so an InsertStatementBuilder is handled as one even if it is
	/// also a RowWriter; anything else is cast to RowBufferWriter, and the cast throws if it is not
	/// one.
	/// </summary>
	public void Dispatch(ResultWriterBase oBatchStatementObj)
		{
		if (oBatchStatementObj is InsertStatementBuilder)
			{
			this.ExecuteInsertBatch((InsertStatementBuilder)oBatchStatementObj);
			}
		else if (oBatchStatementObj is RowWriter)
			{
			this.ExecuteBatch(oBatchStatementObj);
			}
		else
			{
			this.ExecuteRowBatch((RowBufferWriter)oBatchStatementObj);
			}
		}

	/// <summary>
	/// Sends one text query, written into bb, so callers flush bb first. Returns the count from an
	/// OK reply, throws on an error reply, and returns 0 for any other reply.
	/// </summary>
	private int ExecuteUpdate(string sql_stmt, CharsetInfo enc, ByteWriter bb)
		{
		int execcnt = 0;
		PacketProtocol.WriteQueryCommand(sql_stmt, enc, bb);
		byte[] sendBuf = bb.BuildRecord(0);
		ProtocolSession2 dataStream = this.connection.GetConnection();
		PacketQueue receiveBuf = dataStream.ResetAndRead(sendBuf, true);
		if (receiveBuf == null)
			{
			throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("No expected response packet from server.", new object[0]).WithCode(ErrorCode.ExecutionError).WithNativeCode(0).BuildReport());
			}
		else
			{
			// update count
			System.Text.Encoding encoding = connection.GetServerEncoding();
			int characterSet = connection.GetFlags();
			//Check the out value of the receive buffer
			byte[] receiveBuf1 = receiveBuf.ReadChunk(true);
			int error_cmd = PacketProtocol.GetPacketType(receiveBuf1, receiveBuf1.Length);
			if (error_cmd == 0)
				{
				// We got an Update Count
				OkPacket oOkPack = PacketCodec.ReadOkPacket(new PacketReader(receiveBuf1), characterSet, encoding);
				execcnt = oOkPack.GetFieldCount();
				}
			else if (error_cmd == 255)
				{
				// Should be an error packet
				ErrorPacket oErrPack = PacketCodec.ReadHandshake(new PacketReader(receiveBuf1), characterSet, encoding);
				throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.ExecutionError, 0, oErrPack.GetErrorMessage()));
				}
			return execcnt;
			}
		}

	/// <summary>
	/// Runs each piece of the batch as its own query and the statement's own SQL last; the first
	/// failure stops the sequence, and the final query is then not sent.
	/// </summary>
	private void ExecuteInsertBatch(InsertStatementBuilder oMultiStmt)
		{
		int stmtcnt = oMultiStmt.GetRowCount();
		int[] execcnt = new int[stmtcnt];
		BoundStatement oPacket = (BoundStatement)oMultiStmt.GetContext();
		CharsetInfo enc = oMultiStmt.Connection.GetProvider().GetCharsetRegistry().GetClientCharset();
		//batch execute
		ByteWriter oByteBlaster = new ByteWriter();
		Exception oExec = null;
		// Tracks the last slot used, so the final count lands right after the pieces: with two
		// pieces, their counts go to slots 0 and 1 and the final count to slot 2.
		int lastbefore = -1;
		for (int i = 0; i < oMultiStmt.GetBatchCount(); i++)
			{
			try
				{
				lastbefore = i;
				oByteBlaster.Flush();
				int res = this.ExecuteUpdate(oMultiStmt.GetBatch(i), enc, oByteBlaster);
				execcnt[i] = res;
				}
			catch (Exception oBefore)
				{
				oExec = oBefore;
				break;
				}
			}
		if (oExec == null)
			{
			try
				{
				oByteBlaster.Flush();
				int oBeforeExecCnt = this.ExecuteUpdate(oMultiStmt.GetSql(), enc, oByteBlaster);
				execcnt[lastbefore + 1] = oBeforeExecCnt;
				}
			catch (Exception ex)
				{
				oExec = ex;
				}
			}
		//we have exception
		if (oExec != null)
			{
			//all fails
			for (int k1 = 0; k1 < stmtcnt; k1++)
				{
				// One failure marks every row as failed with count 0 and the same exception, even
				// rows whose piece ran.
				oMultiStmt.AddError(0, oExec);
				}
			}
		else if (oMultiStmt.IsFirst())
			{
			// When IsFirst is true, each row is reported with a count of 1 instead of the counts
			// the server returned.
			for (int k2 = 0; k2 < stmtcnt; k2++)
				{
				oMultiStmt.AddError(1, null);
				}
			}
		else
			{
			for (int k3 = 0; k3 < stmtcnt; k3++)
				{
				// Otherwise each row gets the count at its own slot; slots that no query filled
				// stay 0.
				oMultiStmt.AddError(execcnt[k3], null);
				}
			}
		if (oPacket != null)
			{
			// The prepared statement is closed once results are recorded, whether or not a query
			// failed.
			CloseStatement(oPacket.GetIndex());
			}
		}

	/// <summary>
	/// Sends each row's packet separately and waits for its reply, so one failing row does not stop
	/// the rest; server errors are recorded per row, and only a missing reply throws.
	/// </summary>
	private void ExecuteRowBatch(RowBufferWriter oMultiStmt)
		{
		int stmtcnt = oMultiStmt.GetRowCount();
		ProtocolSession2 dataStream = this.connection.GetConnection();
		System.Text.Encoding encoding = connection.GetServerEncoding();
		int characterSet = connection.GetFlags();
		for (int i = 0; i < stmtcnt; i++)
			{
			BufferWriter oBlobber = oMultiStmt.ReadPart(i);
			PacketQueue receiveBuf = dataStream.ResetAndRead(oBlobber.GetBytes(), true);
			if (receiveBuf == null)
				{
				throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("No expected response packet from server.", new object[0]).WithCode(ErrorCode.ExecutionError).WithNativeCode(0).BuildReport());
				}
			else
				{
				// update count
				byte[] receiveBuf1 = receiveBuf.ReadChunk(true);
				int execcnt = 0;
				Exception error_obj = null;
				int error_cmd = PacketProtocol.GetPacketType(receiveBuf1, receiveBuf1.Length);
				if (error_cmd == 0)
					{
					// We got an Update Count
					OkPacket oOkPack = PacketCodec.ReadOkPacket(new PacketReader(receiveBuf1), characterSet, encoding);
					execcnt = oOkPack.GetFieldCount();
					}
				else if (error_cmd == 255)
					{
					// Should be an error packet
					ErrorPacket oErrPack = PacketCodec.ReadHandshake(new PacketReader(receiveBuf1), characterSet, encoding);
					error_obj = new LogException("Statement", oErrPack.GetErrorMessage());
					}
				// A reply that is neither OK nor error gives count 0 and no error.
				oMultiStmt.AddError(execcnt, error_obj);
				}
			}
		BoundStatement oPacket = (BoundStatement)oMultiStmt.GetContext();
		if (oPacket != null)
			{
			CloseStatement(oPacket.GetIndex());
			}
		}

	/// <summary>
	/// Sends all rows in a single write, then reads one reply per row from the same queue, in row
	/// order.
	/// </summary>
	private void ExecuteBatch(ResultWriterBase oMultiStmt)
		{
		int stmtcnt = oMultiStmt.GetRowCount();
		BoundStatement oPacket = (BoundStatement)oMultiStmt.GetContext();
		BufferWriter oBatch = oMultiStmt.GetWriter();
		ProtocolSession2 dataStream = this.connection.GetConnection();
		PacketQueue receiveBuf = dataStream.ResetAndRead(oBatch.GetBytes(), true);
		if (receiveBuf == null)
			{
			throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("No expected response packet from server.", new object[0]).WithCode(ErrorCode.ExecutionError).WithNativeCode(0).BuildReport());
			}
		else
			{
			//batch execute
			System.Text.Encoding encoding = connection.GetServerEncoding();
			int characterSet = connection.GetFlags();
			for (int i = 0; i < stmtcnt; i++)
				{
				// update count
				byte[] receiveBuf1 = receiveBuf.ReadChunk(true);
				int execcnt = 0;
				Exception error_obj = null;
				int error_cmd = PacketProtocol.GetPacketType(receiveBuf1, receiveBuf1.Length);
				if (error_cmd == 0)
					{
					// We got an Update Count
					OkPacket oOkPack = PacketCodec.ReadOkPacket(new PacketReader(receiveBuf1), characterSet, encoding);
					execcnt = oOkPack.GetFieldCount();
					}
				else if (error_cmd == 255)
					{
					// Should be an error packet
					ErrorPacket oErrPack = PacketCodec.ReadHandshake(new PacketReader(receiveBuf1), characterSet, encoding);
					error_obj = new LogException("Statement", oErrPack.GetErrorMessage());
					}
				oMultiStmt.AddError(execcnt, error_obj);
				}
			// The close happens only on this branch, because a missing reply throws first.
			if (oPacket != null)
				{
				CloseStatement(oPacket.GetIndex());
				}
			}
		}

	public void ResetParameters()
		{
		// Replaces the list instead of clearing it, so parameters added before this call are no
		// longer seen by BuildSql.
		parameterList = new ItemList2<QueryParameter2>();
		}

	public void Prepare(ResultSetCursor2 oRecordset)
		{
		if (tracer != null)
			{
			tracer.Write(2, "Statement", "Prepare");
			tracer.Write(3, "SQL", sql);
			}
		ProtocolSession2 dataStream = this.connection.GetConnection();
		// With no session open, nothing is sent and no error is raised.
		if (dataStream != null)
			{
			TokenWriter oBuf = new TokenWriter();
			// Prepare sends the stored statement text, encoded but without parameter substitution,
			// framed with sequence number 0.
			PacketCodec.WritePrepareCommand(oBuf, SqlEncoder.Encode(sql), connection.GetClientEncoding());
			byte[] sendbuffer = PacketCodec.FramePacket(oBuf.GetBytes(), (byte)0);
			PacketQueue obj1 = dataStream.ResetAndRead(sendbuffer, true);
			if (obj1 == null)
				{
				throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("No expected response packet from server.", new object[0]).WithCode(ErrorCode.ExecutionError).WithNativeCode(0).BuildReport());
				}
			else
				{
				byte[] receiveBuf = obj1.ReadChunk(true);
				int error_cmd = PacketCodec.ReadCommandByte(receiveBuf);
				// Only an OK reply sets up the cursor, which must then be non-null; an error reply
				// throws, and any other first byte leaves the cursor untouched.
				if (error_cmd == 0)
					{
					//We get the OK packet
					EofPacket oOk = PacketCodec.ReadEofPacket(new PacketReader(receiveBuf));
					oRecordset.SetFieldIndex(oOk.GetPacketLength());
					oRecordset.Initialize(connection, obj1);
					oRecordset.SetColumnRanges(oOk.GetServerStatus(), oOk.GetStatusFlags());
					}
				else if (error_cmd == 255)
					{
					// Should be an error packet
					ErrorPacket oErrPack = PacketCodec.ReadHandshake(new PacketReader(receiveBuf), connection.GetFlags(), connection.GetServerEncoding());
					throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.ExecutionError, 0, oErrPack.GetErrorMessage()));
					}
				}
			}
		}

	public void CloseStatement(int iStatementID)
		{
		if (tracer != null)
			{
			tracer.Write(2, "Statement", "Close");
			}
		// A missing session sends nothing; any failure while sending is rethrown with the
		// statement id and the original message.
		try
			{
			ProtocolSession2 dataStream = this.connection.GetConnection();
				if (dataStream != null)
				{
				TokenWriter oPacketBuilder = new TokenWriter();
				PacketCodec.WriteCloseStatement(oPacketBuilder, iStatementID);
				byte[] dummyPacket = PacketCodec.FramePacket(oPacketBuilder.GetBytes(), (byte)0);
				// NOTE: We're sending a StatementClose which doesn't send a response.
				dataStream.ResetAndRead(dummyPacket, false);
				}
			}
		catch (Exception e)
			{
			var oEx = e;
			String oStr = "Failure closing statement. Statement id: {0}, error: {1}";
			object[] oStringArr = new object[]
				{
				iStatementID,
				StringUtil.GetExceptionMessage(e)
				};
			throw ExceptionFactory.ConvertException(oEx, MessageTranslator.CreateException(oStr, oStringArr).Build());
			}
		}

	/// <summary>
	/// Resolves sql into sqlBuilder; one tokenizer serves both the autocommit check and the
	/// parameter pass.
	/// </summary>
	protected internal virtual void BuildSql(bool oAutoCommmit)
		{
		SqlTokenizer oExpTkzr = new SqlTokenizer(this.sql);
		PacketBuilder oQueryStrBuffer = new PacketBuilder();//Stores the fully resolved query string
		// When the flag is set and the text starts with SELECT, it is rewritten to return no rows
		// and parameters are not substituted. If the first token is not SELECT, the parameter pass
		// continues with that token already consumed.
		if (oAutoCommmit == true)
			{
			try
				{
				SqlToken ctok = oExpTkzr.NextToken();
				if (ctok.Matches("SELECT"))
					{
					while (oExpTkzr.HasMoreTokens())
						{
						ctok = oExpTkzr.NextToken();

						if (ctok.Matches("LIMIT") && !ctok.IsQuoted)
							{
							// Everything after the first unquoted LIMIT, such as a row count or
							// offset, is replaced by ' 0'; without a LIMIT, ' LIMIT 0' is appended
							// instead.
							sqlBuilder.Assign(oExpTkzr.GetConsumedText());
							sqlBuilder.Append(" 0");
							return;
							}
						}
					sqlBuilder.Assign(sql);
					sqlBuilder.Append(" LIMIT 0");
					return;
					}
				}
			catch (Exception e)
				{
				var oEx = e;
				throw ExceptionFactory.WrapWithCode(oEx, 393217);
				}
			}

		// Without parameters the text is used as is, so any markers in it reach the server
		// untouched.
		if (parameterList.GetLength() > 0)
			{
			int index = 0;
			while (oExpTkzr.HasMoreTokens())
				{
				SqlToken iToken;
				QueryParameter2 oParam;
				try
					{
					iToken = oExpTkzr.NextToken();
					if (iToken.IsParameter())
						{
						if (iToken.Text.Equals("?"))
							{
							// More '?' markers than stored entries is an error; surplus entries
							// are simply not used.
							if (index >= parameterList.GetLength())
								{
								throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The input parameter counts do not match.", new object[0]).WithNativeCode(393217).Build());
								}
							oParam = parameterList.GetItem(index);
							}
						else
							{
							// Named markers are looked up with one leading '@' removed; on a
							// read-only connection an unknown name becomes a placeholder, so its
							// name is echoed into the SQL instead of failing.
							oParam = this.FindParameter(iToken.Text);
							if (oParam == null && this.connection.IsReadOnly())
								{
								oParam = new QueryParameter2(iToken.Text);
								}
							else
								{
								if (oParam == null)
									{
									String oOutput = "The parameter '{0}' could not be found.";
									object[] oInput = new object[]
										{
										iToken.Text
										};
									throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException(oOutput, oInput).WithNativeCode(393217).Build());
									}
								}
							}
						// The consumed text ends with the marker itself, so trimming the marker's
						// length leaves only the SQL before it; for 'a=?' that is 'a='.
						int actualStringLength = iToken.Text.Length;
						PacketBuilder strBuilder = new PacketBuilder();
						strBuilder.Assign(oExpTkzr.GetConsumedText());
						strBuilder.Slice(0, (strBuilder.GetLength() - actualStringLength));
						oQueryStrBuffer.Append(strBuilder.GetText());
						// Each value is followed by a space; a quoted value is escaped first, so
						// x'y becomes 'x''y', and a missing value becomes NULL.
						if (oParam.IsPlaceholder())
							{
							oQueryStrBuffer.Append(oParam.GetName());
							oQueryStrBuffer.Append(" ");
							}
						else if (oParam.GetValueText() != null)
							{
							if (oParam.RequiresQuotes())
								{
								oQueryStrBuffer.Append("'");
								oQueryStrBuffer.Append(this.EscapeString(oParam.GetValueText()));
								oQueryStrBuffer.Append("' ");
								}
							else
								{
								oQueryStrBuffer.Append(oParam.GetValueText());
								oQueryStrBuffer.Append(" ");
								}
							}
						else
							{
							oQueryStrBuffer.Append("NULL ");
							}
						// Marking after each marker makes the next consumed text start just past
						// it; index also counts named markers, so mixing both kinds changes which
						// entry a later '?' takes.
						oExpTkzr.MarkPosition();
						index++;
						}
					}
				catch (Exception e)
					{
					var oEx = e;
					// Any failure in this pass, including the count and name errors above, is
					// rethrown wrapped with the same code.
					throw ExceptionFactory.WrapWithCode(oEx, 393217);
					}
				}
			//We should append the remaining chars of the Query.
			oQueryStrBuffer.Append(oExpTkzr.GetConsumedText());
			sqlBuilder.Assign(oQueryStrBuffer.GetText());
			}
		else
			//There are no parameters. Just reassign the Query string
			{
			sqlBuilder.Assign(sql);
			}
		}

//escape strings in the sql statements before execution in MySQL
//the following characters need to be considered '\0', '\n', '\r', '\', '''
	protected internal string EscapeString(string st)
		{
		string ret;
		// Backslash escaping applies unless sql_mode disables it; in that mode only single quotes
		// are doubled, and blank input always comes back unchanged.
		if (StringUtil.IsBlank(st) == false && IsNoBackslashEscapes() == false)
			{
			HtmlWriter sb = new HtmlWriter();
			for (int i = 0; i < st.Length; i++)
				{
				char x = st[i];
				switch (x)
					{
					case '\0':
						sb.Append('\\');
						sb.Append('0');      //have to encode into 2 character.
						break;
					case '\n':
						sb.Append('\\');
						sb.Append('n');      //have to encode into 2 character.
						break;
					case '\r':
						sb.Append('\\');
						sb.Append('r');      //have to encode into 2 character.
						break;
					case '\\':
						sb.Append('\\');
						sb.Append('\\');     //add an additional '\'
						break;
					case '\'':
						sb.Append('\'');     //add an additional '''
						sb.Append('\'');
						break;
					default:
						//no encoding for other characters.
						sb.Append(x);
						break;
					}
				}
			ret = sb.ToString();
			}
		else if (StringUtil.IsBlank(st) == false)
			{
			ret = st.Replace("'", "''");
			}
		else
			{
			ret = st;
			}
		return ret;
		}

	private bool IsNoBackslashEscapes()
		{
		// sql_mode is read on every call, so a mode change affects the next escape; a null value
		// counts as backslash escapes allowed.
		String sql_mode = connection.GetCharsetIndexName("sql_mode");
		bool ret = sql_mode != null && sql_mode.Contains("NO_BACKSLASH_ESCAPES");
		return ret;
		}

	//Private Methods

	private QueryParameter2 FindParameter(string strParam)
		{
		// Returns the first entry whose name matches after one leading '@' is stripped, or null if
		// none does; '@id' and 'id' find the same entry.
		QueryParameter2 obj = null;
		if (parameterList != null)
			{
			string strParam1 = strParam;
			if (strParam1.StartsWith("@"))
				{
				strParam1 = StringHelper.Substring(strParam1, 1);
				}
			for (int i = 0; i < parameterList.GetLength(); i++)
				{
				QueryParameter2 oParameter = parameterList.GetItem(i);
				if (StringHelper.AreEqual(strParam1, oParameter.GetName()))
					{
					obj = oParameter;
					break;
					}
				}
			}
		return obj;
		}


	//Data members
	//Objects that we need to be aware of
	protected internal CharsetRegistry connection; //Our friendly Connection Object
	/// <summary>
	/// BuildSql never changes this text, so each execution resolves parameters again from the text
	/// given to Initialize.
	/// </summary>
	protected internal string sql;
	protected internal ItemList2<QueryParameter2> parameterList; //Parameter Objects
	protected internal TraceWriter tracer = null;
	/// <summary>
	/// Holds the resolved, encoded SQL of the latest execution; the local-file name check reads it
	/// after the query is sent.
	/// </summary>
	protected internal PacketBuilder sqlBuilder = new PacketBuilder();
	}
}
