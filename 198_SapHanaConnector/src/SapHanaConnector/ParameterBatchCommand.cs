/*
 * Executes one prepared statement for many parameter rows by packing rows into a single request
 * until the packet is full, then sending it and starting a new one. Prepare must run first,
 * because it obtains the statement id and parameter description that ExecuteRows uses. ExecuteRows
 * keeps the open buffer, message, segment and record in fields across calls. Execute flushes and
 * sends them, then appends the reply's update counts to the running total.
 */
using System;
using System.Data;
using System.Runtime;
using EvdeFen.NetWireSql240.DataMember;
using EvdeFen.ODBCDrivers.Common.Settings;
using EvdeFen.ODBCDrivers.Common.Types;
using EvdeFen.ODBCm.Common;
using EvdeFen.ODBCm.Common.Exceptions;

namespace SapHanaConnector
{
	internal sealed class ParameterBatchCommand : CommandBase
	{
		private readonly string sql;
		private RecordTableSection parameterTable = null;
		private ByteBlob statementId = null;
		private PacketBuffer buffer = null;
		private MessageBuilder message = null;
		private SegmentBuilder segment = null;
		private ObjectRecord record = null;
		private int[] updateCounts = null;
		private bool executed = false;
		
		public ParameterBatchCommand(HanaConnection2 owner, string query) : base(owner)
		{
			sql = query;
		}
		
		private void ResetState()
		{
			parameterTable = null;
			statementId = null;
		}
		
		public void Prepare()
		{
			ResetState();
			IValueStream response;
			PacketBuffer requestBuffer = base.connection.RentBuffer();
			try
			{
				MessageBuilder requestMessage = MessageBuilder.Create(base.connection, requestBuffer);
				SegmentBuilder requestSegment = requestMessage.AddSegment(3);
				requestSegment.AddStringList(base.connection.GetWarnings());
				requestSegment.AddDatabase(sql);
				requestSegment.Finish();
				requestMessage.Finish();
				ReplyDispatcher dispatcher = base.connection.GetChannel();
				response = (IValueStream) dispatcher.Dispatch(requestBuffer.GetBuffer(), 0, requestBuffer.GetLength());
			}
			finally
			{
				if (requestBuffer != null)
				{
					requestBuffer.Dispose();
				}
			}
			PartReader reader = new PartReader((ValueReader) response);
			reader.ReadAllParts();
			statementId = PartLookup.FindKodPart(reader);
			parameterTable = PartLookup.FindKojPart(reader);
			if (PartLookup.FindKouPart(reader) != null)
			{
				base.connection.SetServerKey((byte[]) PartLookup.FindKouPart(reader).GetFirstGroupArgument(1));
			}
			reader.SkipRemaining();
		}
		
		public void ExecuteRows(SqlParameterCollection parameters, BoxedValue[] row)
		{
			if (row == null)
			{
				// When no row is passed, one is built from the parameter collection, and each
				// entry takes its Index from the Count of the matching prepared parameter.
				row = new BoxedValue[parameters.L()];
				for (int index = 0; index < parameters.L(); index ++)
				{
					BoxedValue value = new BoxedValue();
					value.Index = parameterTable.GetRecords()[index].Count;
					value.Value = parameters.d(index).a();
					row[index] = value;
				}
			}
			try
			{
				bool created = false;
				// The first row after construction or a flush opens a new message with a segment
				// of kind 13 carrying the statement id; the entry descriptions take their Count
				// from this row's Index values.
				if (message == null)
				{
					RecordEntry[] entries = new RecordEntry[parameterTable.GetRecords().Length];
					for (int index = 0; index < entries.Length; index ++)
					{
						RecordEntry entry = new RecordEntry();
						entry.Name = parameterTable.GetRecords()[index].Name;
						entry.Count = row[index].Index;
						entries[index] = entry;
					}
					buffer = base.connection.RentBuffer();
					message = MessageBuilder.Create(base.connection, buffer);
					segment = message.AddSegment(13);
					segment.AddBlob(statementId.GetData());
					record = new ObjectRecord(buffer, entries);
					created = true;
				}
				Object[] values = new Object[parameters.L()];
				for (int index = 0; index < values.Length; index ++)
				{
					values[index] = row[index].Value;
				}
				record.ConvertArguments(values);
				// A row that fits in the remaining packet space is written to the record;
				// otherwise the pending batch is sent first.
				bool fits = record.FitsWithin(values);
				if (fits)
				{
					record.SetValues(values);
					record.WriteBody();
				}
				else
				{
					// A row that does not fit even in a freshly created message can never be sent,
					// so it fails with the buffer size in the error text.
					if (created)
					{
						throw ResourceLocalizer.CreateException("", "Parameters for row exceed MaxPacketSize ({0}) bytes", new object[]{buffer.GetBuffer().Length});
					}
					// Execute sends the pending rows and nulls message through FlushRecord, so the
					// recursive call rents a new buffer, opens a fresh message and retries the
					// same row.
					Execute();
					buffer.Dispose();
					buffer = null;
					ExecuteRows(parameters, row);
				}
			}
			finally
			{
				// Buffers are disposed here only once Execute has run and no message is still open.
				if (buffer != null && executed && message == null)
				{
					buffer.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Attaches the record to the segment and then finishes record, segment and message from
		/// inner to outer, nulling each so the next ExecuteRows builds a new message.
		/// </summary>
		private void FlushRecord()
		{
			if (segment != null && record != null)
			{
				segment.AddPart(record);
			}
			if (record != null)
			{
				record.Finish();
				record = null;
			}
			if (segment != null)
			{
				segment.Finish();
				segment = null;
			}
			if (message != null)
			{
				message.Finish();
				message = null;
			}
		}
		
		internal override DataReader Execute()
		{
			executed = true;
			FlushRecord();
			ReplyDispatcher dispatcher = base.connection.GetChannel();
			// Sends the buffer this command still holds, which a prior ExecuteRows must have
			// filled.
			IValueStream response = (IValueStream) dispatcher.Dispatch(buffer.GetBuffer(), 0, buffer.GetLength());
			PartReader reader = new PartReader((ValueReader) response);
			reader.ReadAllParts();
			IndexTable table = PartLookup.FindKoGPart(reader);
			// A reply without an index table contributes a single -1.
			int[] counts = table == null ? new int[]{- 1} : table.GetIndexesOrDefault();
			if (updateCounts == null)
			{
				updateCounts = counts;
			}
			else
			{
				// Counts accumulate across flushes: 3 counts from an earlier flush plus 2 now give
				// a merged array of 5 in send order, and each returned result carries the whole
				// list so far.
				int[] merged = new int[updateCounts.Length + counts.Length];
				BufferHelper.G(updateCounts, 0, merged, 0, updateCounts.Length);
				BufferHelper.G(counts, 0, merged, updateCounts.Length, counts.Length);
				updateCounts = merged;
			}
			UpdateCountResult result = new UpdateCountResult(updateCounts);
			result.SetWarnings(reader.GetWarnings());
			reader.SkipRemaining();
			DataReader dataReader = result;
			return dataReader;
		}
	}
}
