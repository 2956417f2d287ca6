/*
 * Sends a queued list of SQL statements in one message, one segment of kind 2 per statement, and
 * turns the reply into one update count per statement. AddStatement queues the statements, and
 * Execute sends them all together. The rented packet buffer is disposed once the request is
 * dispatched, before the reply is read.
 */
using System.Runtime;
using EvdeFen.NetWireSql240.DataMember;
using EvdeFen.ODBCDrivers.Common.Types;
using EvdeFen.ODBCm.Common.Exceptions;

namespace SapHanaConnector
{
	internal sealed class BatchCommand : CommandBase
	{
		/// <summary>
		/// Set after the first segment is written, so the connection's session string list goes out
		/// once per command instance, even across repeated Execute calls.
		/// </summary>
		private bool sessionVariablesSent = false;
		private readonly ResultList<string> statements = new ResultList<string>();
		
		public BatchCommand(HanaConnection2 owner) : base(owner)
		{
		}
		
		public void AddStatement(string statement)
		{
			statements.Add(statement);
		}
		
		internal override DataReader Execute()
		{
			int count = statements.PA();
			int[] updateCounts = new int[count];
			IValueStream response;
			PacketBuffer buffer = connection.RentBuffer();
			try
			{
				MessageBuilder message = MessageBuilder.Create(connection, buffer);
				StringEnumerator<string> enumerator = statements.p();
				try
				{
					while (enumerator.MoveNext())
					{
						string statement = enumerator.get_Current();
						SegmentBuilder segment = message.AddSegment(2);
						if (!sessionVariablesSent)
						{
							segment.AddStringList(connection.GetWarnings());
							sessionVariablesSent = true;
						}
						segment.AddDatabase(statement);
						segment.Finish();
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
				message.Finish();
				ReplyDispatcher dispatcher = connection.GetChannel();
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
			int index = 0;
			while (index < count)
			{
				IndexTable table = (IndexTable) reader.segments.qP(index).c(12);
				// A statement whose reply segment has no index table records -1; otherwise the
				// first entry of its index table is used.
				updateCounts[index] = table == null ? new int[]{- 1}[0] : table.GetIndexesOrDefault()[0];
				index++;
			}
			UpdateCountResult result = new UpdateCountResult(updateCounts);
			result.SetWarnings(reader.GetWarnings());
			reader.SkipRemaining();
			DataReader dataReader = result;
			return dataReader;
		}
	}
}
