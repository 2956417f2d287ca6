/*
 * Prepares one SQL statement on the server, then executes it with parameter values set by index
 * and returns a ResultSetReader. Prepare sends a segment of kind 3 with the session strings and
 * the SQL, and keeps the statement id, parameter descriptions and column names from the reply.
 * SetParameter fills in values and types. Execute sends a segment of kind 13 with the statement id
 * and the parameter row, and DiscardResults sends kind 70 with the same id. Prepare must run
 * before the other calls, because they read the statement id and parameter arrays it sets.
 */
using System;
using System.Data;
using System.Runtime;
using EvdeFen.NetWireSql240.DataMember;
using EvdeFen.ODBCDrivers.Common.Settings;
using EvdeFen.ODBCm.Common;
using EvdeFen.ODBCm.Common.Exceptions;

namespace SapHanaConnector
{
	internal sealed class PreparedCommand : CommandBase
	{
		private readonly string sql;
		private readonly ConnectionSettings2 options;
		private NameTableSection columnNames = null;
		private RecordTableSection parameterTable = null;
		private ByteBlob statementId = null;
		private RecordEntry[] parameters;
		private object[] values;
		
		public PreparedCommand(HanaConnection2 owner, string query, ConnectionSettings2 settings) : base(owner)
		{
			sql = query;
			options = settings;
		}
		
		/// <summary>
		/// Empty arrays rather than null, so a statement without a parameter table has zero
		/// parameters and the index checks reject every index.
		/// </summary>
		private void ResetState()
		{
			columnNames = null;
			parameterTable = null;
			statementId = null;
			parameters = new RecordEntry[0];
			values = new Object[0];
		}
		
		public void Prepare()
		{
			ResetState();
			IValueStream response;
			PacketBuffer buffer = base.connection.RentBuffer();
			try
			{
				MessageBuilder message = MessageBuilder.Create(base.connection, buffer);
				SegmentBuilder segment = message.AddSegment(3);
				segment.AddStringList(base.connection.GetWarnings());
				segment.AddDatabase(sql);
				segment.Finish();
				message.Finish();
				ReplyDispatcher dispatcher = base.connection.GetChannel();
				response = (IValueStream) dispatcher.Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
			}
			finally
			{
				if (buffer != null)
				{
					buffer.Dispose();
				}
			}
			PartReader reader = new PartReader((ValueReader) response);
			reader.ReadAllParts();
			columnNames = PartLookup.FindKoVPart(reader);
			statementId = PartLookup.FindKodPart(reader);
			parameterTable = PartLookup.FindKojPart(reader);
			EntryList keyPart = PartLookup.FindKouPart(reader);
			if (keyPart != null)
			{
				base.connection.SetServerKey((byte[]) keyPart.GetFirstGroupArgument(1));
			}
			reader.SkipRemaining();
			// The entries are copied so SetParameter can change each Count without touching the
			// parsed parameter table; values gets one slot per parameter, all null until set.
			if (parameterTable != null)
			{
				RecordEntry[] records = parameterTable.GetRecords();
				parameters = new RecordEntry[records.Length];
				for (int index = 0; index < records.Length; index ++)
				{
					RecordEntry entry = new RecordEntry();
					entry.Name = records[index].Name;
					entry.Count = records[index].Count;
					parameters[index] = entry;
				}
				values = new Object[parameters.Length];
			}
		}
		
		public RecordEntry GetParameter(int index)
		{
			// Only the upper bound is checked here: with two parameters, index 2 throws with the
			// index in the message.
			if (index >= parameters.Length)
			{
				throw sd.t(null, "Invalid parameter index [{0}].", new object[]{index});
			}
			RecordEntry entry = parameters[index];
			return entry;
		}
		
		public void SetParameter(int index, object value, int type)
		{
			if (index >= parameters.Length)
			{
				throw sd.t(null, "Invalid parameter index [{0}].", new object[]{index});
			}
			// The type code is stored as the entry's Count, which Execute sends along with the
			// value.
			parameters[index].Count = type;
			values[index] = value;
		}
		
		/// <summary>
		/// Sends the statement id in a segment of kind 70 and reads every reply part, storing a
		/// server key on the connection from any part of kind 39.
		/// </summary>
		public void DiscardResults()
		{
			IValueStream response;
			PacketBuffer buffer = base.connection.RentBuffer();
			try
			{
				MessageBuilder message = MessageBuilder.Create(base.connection, buffer);
				SegmentBuilder segment = message.AddSegment(70);
				segment.AddBlob(statementId.GetData());
				segment.Finish();
				message.Finish();
				ReplyDispatcher dispatcher = base.connection.GetChannel();
				response = (IValueStream) dispatcher.Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
			}
			finally
			{
				if (buffer != null)
				{
					buffer.Dispose();
				}
			}
			PartReader reader = new PartReader((ValueReader) response);
			while (reader.ReadPart())
			{
				MessagePart part = reader.GetLastPart();
				if (part.GetKind() == 39)
				{
					EntryList entries = (EntryList) part;
					base.connection.SetServerKey((byte[]) entries.GetFirstGroupArgument(1));
				}
			}
			reader.SkipRemaining();
		}
		
		internal override DataReader Execute()
		{
			IValueStream response;
			PacketBuffer buffer = base.connection.RentBuffer();
			try
			{
				MessageBuilder message = MessageBuilder.Create(base.connection, buffer);
				SegmentBuilder segment = message.AddSegment(13);
				segment.AddBlob(statementId.GetData());
				segment.AddParameterRow(values, parameters);
				segment.Finish();
				message.Finish();
				ReplyDispatcher dispatcher = base.connection.GetChannel();
				response = (IValueStream) dispatcher.Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
			}
			finally
			{
				if (buffer != null)
				{
					buffer.Dispose();
				}
			}
			PartReader reader = new PartReader((ValueReader) response);
			// Column names known from Prepare are given to the reader before it parses; otherwise
			// they are looked up in this reply and kept for later executions.
			if (columnNames != null)
			{
				reader.SetColumns(columnNames.GetNames());
			}
			reader.ReadAllParts();
			if (columnNames == null)
			{
				columnNames = PartLookup.FindKoVPart(reader);
			}
			ColumnInfo[] columns = new ColumnInfo[0];
			if (columnNames != null && columnNames.GetNames() != null)
			{
				columns = MetaDataProvider.ConvertColumns(columnNames.GetNames(), base.connection.GetOptions().SupportNativeDataType);
			}
			DataRequest request = null;
			BinaryBlock block = PartLookup.FindKoIPart(reader);
			// Rows are wired up only when both column names and the block part exist; the table
			// part is then required, and the call throws without it.
			if (columnNames != null && block != null)
			{
				TableWriter table = PartLookup.FindKoMPart(reader);
				if (table == null)
				{
					throw ResourceLocalizer.CreateException("HanaStatement", "The value of {0} can not be null.", new object[]{"ResultSetPart"});
				}
				request = new DataRequest(base.connection, block.GetPaddedLength(), columnNames.GetNames(), table);
				table.Attach(request);
			}
			// Stays -1 without an index table; otherwise the first index is used.
			int updateCount = - 1;
			IndexTable counts = PartLookup.FindKoGPart(reader);
			if (counts != null)
			{
				updateCount = counts.GetIndexesOrDefault()[0];
			}
			// The reader is not skipped here: the ResultSetReader reads further parts from it, or
			// skips them when it is closed.
			ResultSetReader result = new ResultSetReader(request, base.connection, reader, columns, options, updateCount);
			result.SetWarnings(reader.GetWarnings());
			DataReader dataReader = result;
			return dataReader;
		}
	}
}
