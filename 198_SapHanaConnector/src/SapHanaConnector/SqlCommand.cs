/*
 * Runs one SQL string directly. It sends a segment of kind 2 with the session strings and the SQL,
 * then builds a ResultSetReader from the reply's column names, update count and row parts. The
 * PartReader goes to the result, so later result sets are read from the same reply.
 */
using System.Runtime;
using EvdeFen.NetWireSql240.DataMember;
using EvdeFen.ODBCDrivers.Common.Settings;
using EvdeFen.ODBCDrivers.Common.Types;
using EvdeFen.ODBCm.Common.Exceptions;

namespace SapHanaConnector
{
	internal sealed class SqlCommand : CommandBase
	{
		private readonly string sql;
		private readonly ConnectionSettings2 options;
		
		public SqlCommand(string query, HanaConnection2 owner, ConnectionSettings2 settings) : base(owner)
		{
			sql = query;
			options = settings;
		}
		
		internal override DataReader Execute()
		{
			IValueStream response;
			PacketBuffer buffer = base.connection.RentBuffer();
			try
			{
				MessageBuilder message = MessageBuilder.Create(base.connection, buffer);
				SegmentBuilder segment = message.AddSegment(2);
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
			// When FindKouPart finds a part, its first group argument at index 1 is stored on the
			// connection as the server key.
			if (PartLookup.FindKouPart(reader) != null)
			{
				base.connection.SetServerKey((byte[]) PartLookup.FindKouPart(reader).GetFirstGroupArgument(1));
			}
			NameTableSection names = PartLookup.FindKoVPart(reader);
			ColumnInfo[] columns = new ColumnInfo[0];
			if (names != null)
			{
				columns = MetaDataProvider.ConvertColumns(names.GetNames(), base.connection.GetOptions().SupportNativeDataType);
			}
			// Stays -1 when the reply has no index table; otherwise the first index is used.
			int updateCount = - 1;
			IndexTable counts = PartLookup.FindKoGPart(reader);
			if (counts != null)
			{
				updateCount = counts.GetIndexesOrDefault()[0];
			}
			DataRequest request = null;
			BinaryBlock block = PartLookup.FindKoIPart(reader);
			// Rows are wired up only when both a block part and column names exist; the table part
			// must then exist too, or the call throws.
			if (block != null && names != null)
			{
				TableWriter table = PartLookup.FindKoMPart(reader);
				if (table == null)
				{
					throw ResourceLocalizer.CreateException("HanaStatement", "The value of {0} can not be null.", new object[]{"ResultSetPart"});
				}
				request = new DataRequest(base.connection, block.GetPaddedLength(), names.GetNames(), table);
				table.Attach(request);
			}
			ResultSetReader result = new ResultSetReader(request, base.connection, reader, columns, options, updateCount);
			result.SetWarnings(reader.GetWarnings());
			DataReader dataReader = result;
			return dataReader;
		}
	}
}
