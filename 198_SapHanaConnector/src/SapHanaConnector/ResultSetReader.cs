/*
 * Presents a query reply as a DataReader: rows come through a DataRequest, column metadata from
 * ColumnInfo, and further result sets are read on demand from the same PartReader. SqlCommand and
 * PreparedCommand build it with a request that is null when the reply had no row parts, plus the
 * update count and warnings.
 */
using System.Security.Policy;
using EvdeFen.NetUtilities;
using EvdeFen.ODBCDrivers.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime;
using EvdeFen.NetWireSql240.DataMember;

namespace SapHanaConnector
{
	internal sealed class ResultSetReader : DataReader, MW, NkI
	{
		private DataRequest request;
		private ColumnInfo[] columns;
		private NQr converter;
		private int updateCount;
		private ResultList<NkL> warnings;
		private PartReader partReader;
		private HanaConnection2 connection;
		
		public ResultSetReader(DataRequest dataRequest, HanaConnection2 owner, PartReader reader, ColumnInfo[] columnInfos, ConnectionSettings2 settings, int count)
		{
			request = dataRequest;
			connection = owner;
			partReader = reader;
			columns = columnInfos;
			converter = new NQr(settings);
			updateCount = count;
		}
		
		public bool IsClosed()
		{
			bool closed = false;
			return closed;
		}
		
		/// <summary>
		/// There are no rows without a request; when the last part read is a TableWriter its
		/// GetDataStart result decides, otherwise the request's HasMoreRows does.
		/// </summary>
		public bool HasRows()
		{
			bool hasRows;
			if (request == null)
			{
				hasRows = false;
			}
			else
			{
				MessagePart part = partReader.GetLastPart();
				if (part is TableWriter)
				{
					hasRows = ((TableWriter) part).GetDataStart();
				}
				else
				{
					hasRows = request.HasMoreRows();
				}
			}
			return hasRows;
		}
		
		public bool IsNull(int index)
		{
			bool isNull = false;
			return isNull;
		}
		
		/// <summary>
		/// After the first close, request and partReader are null, so later calls do nothing.
		/// Remaining reply parts are skipped only when the request's handler has no packet.
		/// </summary>
		public void Close()
		{
			if (request != null && !request.IsClosedState())
			{
				bool hasPacket = request.GetHandler() != null && request.GetHandler().GetPacket() != null;
				request.Close();
				if (!hasPacket && partReader != null)
				{
					partReader.SkipRemaining();
				}
				partReader = null;
				request = null;
			}
		}
		
		public ColumnInfo[] GetColumns()
		{
			ColumnInfo[] result = columns;
			return result;
		}
		
		public Object GetRawValue(int index)
		{
			Object value = request.GetValue(index);
			return value;
		}
		
		/// <summary>
		/// Conversion runs only when the requested type differs from the column's W() code, and
		/// always for type 14. For example, type 11 on a column whose code is 11 returns the raw
		/// value, and unlisted types also fall back to the raw value.
		/// </summary>
		public Object GetConvertedValue(int index, int type)
		{
			Object value = request.GetValue(index);
			if (type != columns[index].W() || type == 14)
			{
				switch (type)
				{
					case 16:
						return converter.Dy(value, null);
					case 3:
						return converter.DF(value, false);
					case 15:
						return converter.Av(value, 0f);
					case 8:
						return converter.DZ(value, 0d);
					case 14:
						return converter.DX(value, 0);
					case 10:
						return (short) converter.Dk(value, 0);
					case 11:
						return converter.Dk(value, 0);
					case 12:
						return converter.DB(value, 0L);
					case 5:
					case 6:
					case 17:
						return converter.Aj(value, null);
					case 7:
						return converter.AH(value, new decimal(0));
				}
			}
			return value;
		}
		
		public int ColumnCount()
		{
			int count = columns.Length;
			return count;
		}
		
		public int GetUpdateCount()
		{
			// A reader with any columns reports -1, so the update count shows only for replies
			// without result columns.
			int count = columns.Length > 0 ? - 1 : updateCount;
			return count;
		}
		
		public void SetContext(SortSpec context)
		{
		}
		
		public List<NkL> GetWarningList()
		{
			List<NkL> list = warnings;
			return list;
		}
		
		public void SetWarnings(ResultList<NkL> list)
		{
			warnings = list;
		}
		
		public void ClearWarnings()
		{
			if (warnings != null)
			{
				warnings.Clear();
			}
		}
		
		/// <summary>
		/// Moves to the next result set in the same reply. The current table part is seeked and the
		/// request closed, then a names part and a block part must be read in that order. If either
		/// is missing, the method returns false and the old request stays closed.
		/// </summary>
		public bool TryNextResultSet()
		{
			bool found;
			if (partReader == null)
			{
				found = false;
			}
			else
			{
				MessagePart part = partReader.GetLastPart();
				if (part is TableWriter)
				{
					((TableWriter) part).Seek();
				}
				if (request != null)
				{
					request.Close();
				}
				NameTableSection names = null;
				BinaryBlock block = null;
				if (partReader.ReadPart() && partReader.GetLastPart() is NameTableSection)
				{
					names = (NameTableSection) partReader.GetLastPart();
				}
				if (partReader.ReadPart() && partReader.GetLastPart() is BinaryBlock)
				{
					block = (BinaryBlock) partReader.GetLastPart();
				}
				if (block != null && names != null)
				{
					// The new request reads rows through a ColumnReader instead of a TableWriter,
					// and the column metadata is replaced to match.
					request = new DataRequest(connection, block.GetPaddedLength(), names.GetNames(), null);
					request.SetHandler(new ColumnReader(connection, names.GetNames()));
					columns = MetaDataProvider.ConvertColumns(names.GetNames(), connection.GetOptions().SupportNativeDataType);
					found = true;
				}
				else
				{
					found = false;
				}
			}
			return found;
		}
		
		public bool HasNextResult()
		{
			bool hasNext = PartLookup.HasKind9Segment(partReader);
			return hasNext;
		}
	}
}
