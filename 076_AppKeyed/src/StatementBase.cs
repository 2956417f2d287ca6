/*
 * Base for statement handlers that stream rows to the client. WriteColumnMetadata writes each
 * column's descriptor and records its type, length, precision and scale in protected arrays.
 * WriteRows uses those arrays to encode every value, so metadata must be written before rows.
 * WriteResultSet chains the two, and in batched mode a send may report a pause, after which a
 * PacketWriter kept on the channel resumes from the row count reached. Commands are built through
 * a factory created on first use.
 */
using System;
using System.IO;
namespace App.Keyed
{
	internal abstract class StatementBase
	{
		public abstract void Execute(PacketChannel channel, BatchRequest request, object[] arguments);

		/// <summary>
		/// Filled by WriteColumnMetadata and indexed by column position; the arrays below run in
		/// parallel with it.
		/// </summary>
		protected byte[] columnTypes;

		protected short[] columnMaxLengths;

		protected byte[] columnPrecisions;

		protected byte[] columnScales;

		protected bool[] columnNullable;

		protected string[] columnNames;

		private BuilderFactory builderFactory;

		public virtual void Reset()
		{
		}

		/// <summary>
		/// The return status is written only when the channel check after the result set comes back
		/// false, so a paused result set ends without it.
		/// </summary>
		protected virtual void ProcessRequest(PacketChannel channel, IRowsetResult result, short status, bool batched)
		{
			PacketWriter2 writer = new PacketWriter2();

			try
			{
				int rowCount = WriteResultSet(channel, result, writer, batched);
				bool suspended = channel.fi();

				if (!suspended)
				{
					WriteReturnStatus(channel, writer, status, rowCount);
				}
			}

			catch (Exception ex)
			{
				throw new DatabaseException(16, ExceptionFormatter.u(ex));
			}
		}

		/// <summary>
		/// Sends any pending bytes as a partial packet first, so the status block goes out alone in
		/// the final packet.
		/// </summary>
		public virtual void WriteReturnStatus(PacketChannel channel, PacketWriter2 writer, short status, int rowCount)
		{
			long version = channel.fd();
			SendBatchPacket(channel, 4, writer, false);
			CommonValues.i(writer, version, 16, status, rowCount);
			SendBatchPacket(channel, 4, writer, true);
		}

		public virtual int WriteResultSet(PacketChannel channel, IRowsetResult result, PacketWriter2 writer, bool batched)
		{
			int rowCount = 0;

			try
			{
				// Clears any pending writer on the channel before a new result set starts.
				channel.dS(null);
				WriteColumnMetadata(channel, result.fV(), result.ft(), writer);
				rowCount = WriteRows(channel, result, writer, batched);
				bool suspended = channel.fi();

				if (!suspended)
				{
					SendPacket(channel, 4, writer, 0);
				}
			}

			catch (Exception ex)
			{
				throw new DatabaseException(16, ExceptionFormatter.u(ex));
			}

			return rowCount;
		}

		/// <summary>
		/// Without batching, each row is sent as soon as it is written. With batching, a send may
		/// return true, and then the loop stops after either advancing the pending writer to
		/// rowCount or storing a new one on the channel. If the rows run out without a pause, an
		/// existing pending writer is flushed and cleared.
		/// </summary>
		public virtual int WriteRows(PacketChannel channel, IRowsetResult result, PacketWriter2 writer, bool batched)
		{
			long version = channel.fd();
			ExecutionOptions options = channel.ff();
			int rowCount = 0;
			int columnCount = result.ft().Length;
			bool suspended = false;
			PacketWriter pendingWriter = channel.fx();

			try
			{
				while (result.fw())
				{
					writer.WriteByte(209);

					for (int column = 0; column < columnCount; column++)
					{
						object value = result.dK(column);
						CommonValues.P(writer, version, this.columnTypes[column], options, columnMaxLengths[column], columnPrecisions[column], columnScales[column], value);
					}

					rowCount++;

					if (batched)
					{
						suspended = SendAndReturnFlag(channel, 4, writer, 0);
						if (suspended)
						{
							if (pendingWriter != null)
							{
								pendingWriter.Advance(rowCount);
							}
							else
							{
								channel.dS(new PacketWriter(this, result, rowCount));
							}

							break;
						}
					}
					else
					{
						SendPacket(channel, 4, writer, 0);
					}
				}
			}
			catch (Exception ex)
			{
				throw new DatabaseException(16, ExceptionFormatter.u(ex));
			}

			if (!suspended)
			{
				if (pendingWriter != null)
				{
					pendingWriter.Flush(channel);
					channel.dS(null);
				}

			}

			return rowCount;
		}

		/// <summary>
		/// Reallocates all column arrays to the new column count on each call. Flag bit 1 marks
		/// compressed columns, 0x4 unencrypted ones and 0x10 IsFinal ones, so a compressed,
		/// unencrypted IsFinal column gets 0x15. Each descriptor is sent as a partial packet as
		/// soon as it is written.
		/// </summary>
		protected void WriteColumnMetadata(PacketChannel channel, ConnectionContext context, PacketHeader[] columns, PacketWriter2 writer)
		{
			long version = channel.fd();
			ExecutionOptions options = channel.ff();
			int columnCount = columns.Length;
			this.columnTypes = new byte[columnCount];
			columnMaxLengths = new short[columnCount];
			columnPrecisions = new byte[columnCount];
			columnScales = new byte[columnCount];
			columnNullable = new bool[columnCount];
			columnNames = new string[columnCount];
			int position = 0;

			try
			{
				writer.WriteByte(129);
				writer.WriteInt16(columnCount);
				short flags = 0;
				// With no context, null name parts are passed for every column.
				string[] nameParts = context == null ? null : ObjectNameHelper.NonNullParts(context);

				for (int index = 0; index < columnCount; index++)
				{
					PacketHeader column = columns[index];
					flags = 0;

					if (column.IsCompressed)
					{
						flags = (short)(flags | 1);
					}

					if (!column.IsEncrypted)
					{
						flags = (short)(flags | 0x4);
					}

					if (column.IsFinal)
					{
						flags = (short)(flags | 0x10);
					}

					CommonValues.a(writer, version, nameParts, column.Label, 0, column.Kind, (short)column.Size, (byte)column.Offset, (byte)column.Code, flags, options);
					this.columnTypes[position] = column.Kind;
					columnMaxLengths[position] = (short)column.Size;
					columnPrecisions[position] = (byte)column.Offset;
					columnScales[position] = (byte)column.Code;
					columnNullable[position] = column.IsFinal;
					columnNames[position] = column.Label;
					position++;
					SendBatchPacket(channel, 4, writer, false);
				}
			}
			catch (IOException ioException)
			{
				throw ioException;
			}
			catch (DatabaseException databaseException)
			{
				throw databaseException;
			}
		}

		/// <summary>
		/// Each send takes the writer's buffer and then flushes the writer, so the same writer can
		/// be reused for the next packet.
		/// </summary>
		public static bool SendAndReturnFlag(PacketChannel channel, short packetType, PacketWriter2 writer, int status)
		{
			bool result = channel.LQ(packetType, writer.TakeBuffer(), status);
			writer.Flush();
			return result;
		}

		public static void SendPacket(PacketChannel channel, short packetType, PacketWriter2 writer, int status)
		{
			channel.Lo(packetType, writer.TakeBuffer(), status);
			writer.Flush();
		}

		/// <summary>
		/// Status 3 marks the end of the message and 0 a partial packet.
		/// </summary>
		public static void SendBatchPacket(PacketChannel channel, short packetType, PacketWriter2 writer, bool endOfMessage)
		{
			channel.Lo(packetType, writer.TakeBuffer(), endOfMessage ? 3 : 0);
			writer.Flush();
		}

		public RowSetReader PrepareStatement(PacketChannel channel, BatchRequest request, int executionMode, ConnectionInfo connection, int[] affectedRows)
		{
			return PrepareExecutable(channel, request, executionMode, connection, affectedRows, null);
		}

		/// <summary>
		/// For a parsed statement, a RequestBuilder made with the chosen schema processes the
		/// request, and the statement is then rendered for the configured dialect. The schema is
		/// the connection's value unless the connection returns more than one QueryPart and the
		/// statement context's value passes the check. Without a parsed statement, request.E()
		/// gives the command text. Failures are rewrapped with code 15.
		/// </summary>
		public RowSetReader PrepareExecutable(PacketChannel channel, BatchRequest request, int executionMode, ConnectionInfo connection, int[] affectedRows, ParameterList<Parameter> parameters)
		{
			try
			{
				string commandText = null;
				Statement statement = request.b();
				if (statement != null)
				{
					string dialect = ConnectorRegistry.Settings.b(SettingKey.SqlDialect);
					NameFormatter formatter = NameFormatter.O(dialect);
					string schema = connection.yL();
					QueryPart[] parts = connection.m(null);

					if ((parts != null) && (parts.Length > 1))
					{
						ConnectionContext context = statement.Ud();

						if ((context != null) && (!StringSplitter.lt(context.F())))
						{
							schema = context.F();
						}

					}

					RequestBuilder requestBuilder = new RequestBuilder(schema);
					requestBuilder.F(request);
					commandText = formatter.jP(request.b());
				}
				else
				{
					commandText = request.E();
				}

				IBatchBuilder builder = CreateBuilder(connection, 1, commandText);
				builder.g(executionMode);
				IExecutionHandle handle = builder.Gc(parameters);

				if ((affectedRows != null) && (affectedRows.Length > 0))
				{
					affectedRows[0] = handle.yi();
				}

				return new RowSetReader(request.b(), handle, channel.fd());
			}
			catch (System.Exception ex)
			{
				throw new DatabaseException(15, ExceptionFormatter.u(ex));
			}
		}

		/// <summary>
		/// The factory is created on the first call and reused for the rest of this object's life.
		/// </summary>
		public IBatchBuilder CreateBuilder(ConnectionInfo connection, int kind, string commandText)
		{
			if (builderFactory == null)
			{
				builderFactory = new BuilderFactory();
			}

			return builderFactory.V(connection, kind, commandText);
		}
	}
}
