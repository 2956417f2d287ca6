/*
 * Holds one table or structure parameter as parallel column lists plus rows, and converts rows
 * between fixed-width byte records, native RFC handles and XML. Rows live either as RowSet objects
 * with one entry per column or, when useRowCache is set, as plain ByteBuffer records, and most row
 * methods branch on that flag on every call. Columns must be added before rows, because AddRow
 * copies the current column list into each new RowSet. Nested table and structure columns hold an
 * index into the connection's table list, so binding, fetching and XML output recurse through the
 * builder at that index.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
	/// <summary>
	/// Column metadata sits in seven lists indexed by column position; AddColumnDetails appends to
	/// all of them together, so index i names the same column in each list.
	/// </summary>
	internal class TableParameterBuilder
    {
		/// <summary>
		/// Construction goes through Reset, so a new builder and a reused one get their cleared
		/// state from the same code.
		/// </summary>
		public TableParameterBuilder()
		{
			this.Reset();
		}

		/// <summary>
		/// Counts rows only in the store that useRowCache selects; the two stores are separate, so
		/// rows added under one setting are not counted after the flag is switched.
		/// </summary>
		internal int GetRowCount()
		{
			int count = 0;
			int result;
			if (this.useRowCache)
			{
				count = this.bufferedRows.p();
			}
			else
			{
				count = this.rows.p();
			}
			result = count;
			return result;
		}

		/// <summary>
		/// Brings the active store to count rows: a count at or below the current size is passed to
		/// R, and a larger one is reached by calling AddRow repeatedly. For example, 2 rows and
		/// count 5 means three AddRow calls. The return value is always 0.
		/// </summary>
		internal int EnsureRowCount(int count)
		{
			int status = 0;
			int result;
			if (!this.useRowCache)
			{
				if (count <= this.rows.p())
				{
					this.rows.R(count);
				}
				else
				{
					while (this.rows.p() < count)
					{
						this.AddRow();
					}
				}
			}
			else
			{
				if (count <= this.bufferedRows.p())
				{
					this.bufferedRows.R(count);
				}
				else
				{
					while (this.bufferedRows.p() < count)
					{
						this.AddRow();
					}
				}
			}
			result = status;
			return result;
		}

		/// <summary>
		/// decimalScale is handed to each new RowSet by AddRow and to ToBytesInt32 and ToBytesInt16
		/// in GetRowData.
		/// </summary>
		internal int SetDecimalScale(int value)
		{
			this.decimalScale = value;
			int status = 0;
			return status;
		}

		/// <summary>
		/// padWithZeros makes GetRowData use StringToBytes(..., true) and the Unicode fill bytes,
		/// and AddRow passes it to each new RowSet through SetFlag.
		/// </summary>
		internal int SetPadWithZeros(bool value)
		{
			this.padWithZeros = value;
			int status = 0;
			return status;
		}

		/// <summary>
		/// Read only by GetRowData for scale code 2, where it makes the value parse as a double
		/// instead of going through client.UN.
		/// </summary>
		internal int SetBinaryAsString(bool value)
		{
			this.binaryAsString = value;
			int status = 0;
			return status;
		}

		/// <summary>
		/// Accepts 0 through GetRowCount() - 1 of the active store and throws DataException 432
		/// otherwise, so with 3 rows index 3 is rejected; callers use it for the throw, since it
		/// returns 0 when valid.
		/// </summary>
		internal int ValidateRowIndex(int rowIndex)
		{
			int status;
			if (rowIndex < 0 || rowIndex >= this.GetRowCount())
			{
				throw new DataException(432, "Invalid Row Index.");
			}
			status = 0;
			return status;
		}

		/// <summary>
		/// Clears the columns, both row stores, the names and the format flags, but leaves
		/// useRowCache, keepNulls and nativeHandle unchanged, so a reset builder keeps its store
		/// choice and native handle.
		/// </summary>
		public int Reset()
		{
			this.lineLength = 0;
			this.rows.Clear();
			this.columnNames.Clear();
			this.columnTypes.Reset();
			this.columnLengths.Reset();
			this.columnScales.Reset();
			this.columnFlags.Reset();
			this.columnDescriptions.Clear();
			this.columnTags.Clear();
			this.decimalScale = 0;
			this.padWithZeros = false;
			this.binaryAsString = false;
			this.bufferedRows.Clear();
			this.tableName = "";
			this.parameterName = "";
			this.dataTypeName = "";
			int status = 0;
			return status;
		}

		/// <summary>
		/// Choose the store before adding rows: AddRow, GetRowCount, EnsureRowCount, SetRowData and
		/// GetRowData read this flag on each call, and rows already in the other store are not
		/// moved.
		/// </summary>
		public int SetUseRowCache(bool value)
		{
			this.useRowCache = value;
			int status = 0;
			return status;
		}

		/// <summary>
		/// lineLength is the minimum size of a record from GetRowData, which fills up to it with
		/// byte 32; zero means no fill, and a negative value throws DataException -1.
		/// </summary>
		public int SetLineLength(int length)
		{
			if (length < 0)
			{
				throw new DataException(-1, "Invalid table line length.");
			}
			this.lineLength = length;
			int status = 0;
			return status;
		}

		/// <summary>
		/// tableName appears in error messages, native lookups, the per-row name tableName_index
		/// and the XML element and XPath root; BindTableParameter with createNew overwrites it.
		/// </summary>
		public int SetTableName(string name)
		{
			this.tableName = name;
			int status = 0;
			return status;
		}

		public int SetParameterName(string name)
		{
			this.parameterName = name;
			int status = 0;
			return status;
		}

		public int GetLineLength()
		{
			int status = this.lineLength;
			return status;
		}

		public string GetTableName()
		{
			string status = this.tableName;
			return status;
		}

		public string GetParameterName()
		{
			string status = this.parameterName;
			return status;
		}

		public string GetDataTypeName()
		{
			string status = this.dataTypeName;
			return status;
		}

		/// <summary>
		/// dataTypeName is the type name passed to the native handle lookups and to GetTypeDescCall
		/// when BindTableParameter creates a new handle.
		/// </summary>
		public int SetDataTypeName(string name)
		{
			this.dataTypeName = name;
			int status = 0;
			return status;
		}

		/// <summary>
		/// keepNulls starts true and Reset leaves it unchanged.
		/// </summary>
		public bool GetKeepNulls()
		{
			bool status = this.keepNulls;
			return status;
		}

		public void SetKeepNulls(bool value)
		{
			this.keepNulls = value;
		}

		public IntPtr GetNativeHandle()
		{
			IntPtr status = this.nativeHandle;
			return status;
		}

		/// <summary>
		/// Sets the handle FetchTableParameter uses when useExistingHandle is true;
		/// ReadRowFromNative sets it on a newly added nested builder right before fetching it.
		/// </summary>
		public int SetNativeHandle(IntPtr handle)
		{
			this.nativeHandle = handle;
			int status = 0;
			return status;
		}

		/// <summary>
		/// Adds a column with flags 0 and an empty description; typeChar goes through
		/// CharToTypeCode, so 'I' is stored as code 8.
		/// </summary>
		public int AddTypedColumn(string name, int columnType, int length, char typeChar)
		{
			int status = this.AddColumnDefinition(name, columnType, length, 0, typeChar, "");
			return status;
		}

		/// <summary>
		/// The code from CharToTypeCode is stored in the scale slot of AddColumnDetails, and
		/// GetRowData switches on that slot, so the type character decides how the column is
		/// encoded into a record.
		/// </summary>
		public int AddColumnDefinition(string name, int columnType, int length, int flags, char typeChar, string description)
		{
			int status = this.AddColumnDetails(name, columnType, length, flags, TableParameterBuilder.CharToTypeCode(typeChar), description, "");
			return status;
		}

		/// <summary>
		/// Appends one entry to every column list in a fixed order; skipping any list would shift
		/// every later column index in that list relative to the others.
		/// </summary>
		public int AddColumnDetails(string name, int columnType, int length, int flags, int scale, string description, string tag)
		{
			int status = 0;
			this.columnNames.AddString(name);
			this.columnTypes.Add(columnType);
			this.columnLengths.Add(length);
			this.columnScales.Add(scale);
			this.columnFlags.Add(flags);
			this.columnDescriptions.AddString(description);
			this.columnTags.AddString(tag);
			return status;
		}

		public string GetColumnName(int index)
		{
			string status = this.columnNames.GetString(index);
			return status;
		}

		public int GetColumnType(int index)
		{
			int status = this.columnTypes.GetItem(index);
			return status;
		}

		public int GetColumnLength(int index)
		{
			int status = this.columnLengths.GetItem(index);
			return status;
		}

		public int GetColumnScale(int index)
		{
			int status = this.columnScales.GetItem(index);
			return status;
		}

		public int GetColumnFlags(int index)
		{
			int flags = this.columnFlags.GetItem(index);
			return flags;
		}

		public string GetColumnDescription(int index)
		{
			string status = this.columnDescriptions.GetString(index);
			return status;
		}

		/// <summary>
		/// ReadRowFromXPath uses this length to decide whether a description step sits between the
		/// row node and the column node.
		/// </summary>
		public int GetColumnDescriptionLength(int index)
		{
			int status = this.columnDescriptions.GetLength(index);
			return status;
		}

		public string GetColumnTag(int index)
		{
			string status = this.columnTags.GetString(index);
			return status;
		}

		/// <summary>
		/// The column count comes from the names list alone, which is why AddColumnDetails must
		/// keep all lists the same length.
		/// </summary>
		public int GetColumnCount()
		{
			int status = this.columnNames.Count();
			return status;
		}

		/// <summary>
		/// In cache mode an empty ByteBuffer is added; otherwise a RowSet gets one entry per
		/// current column with its name, length, scale, flags and type, so columns defined later
		/// are absent from rows built earlier. Returns 0 either way.
		/// </summary>
		public int AddRow()
		{
			int result;
			if (this.useRowCache)
			{
				this.bufferedRows.Add(new ByteBuffer());
				result = 0;
			}
			else
			{
				int num = 0;
				RowSet row = new RowSet();
				// padWithZeros and decimalScale are passed as values when the row is built, so
				// later changes to them do not reach existing rows.
				row.SetFlag(this.padWithZeros);
				row.SetRowId(this.decimalScale);
				for (int i = 0; i < this.GetColumnCount(); i++)
				{
					row.AddRow(this.GetColumnName(i), this.GetColumnLength(i), this.GetColumnScale(i), this.GetColumnFlags(i), this.GetColumnType(i));
				}
				// rows.p with an argument is where the new RowSet enters the store; GetRowCount
				// reads rows.p() without one.
				this.rows.p(row);
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Adds a row and fills it from data with option true and encodingMode 0, the single-byte
		/// path of SetRowData.
		/// </summary>
		public int SetLastRowData(byte[] data, RfcClient client)
		{
			int status = this.AppendRowData(data, client, true, 0);
			return status;
		}

		/// <summary>
		/// The new row is at GetRowCount() - 1 only because AddRow just added it to the same store
		/// SetRowData reads; SetRowData's status is discarded and 0 returned.
		/// </summary>
		public int AppendRowData(byte[] data, RfcClient client, bool option, int encodingMode)
		{
			int status = 0;
			this.AddRow();
			this.SetRowData(this.GetRowCount() - 1, data, client, option, encodingMode);
			return status;
		}

		/// <summary>
		/// In cache mode the bytes are stored as they are; otherwise data is split by column into
		/// the RowSet at rowIndex, with encodingMode 1 doubling lengths and offsets, 2 walking
		/// multibyte sequences, and any other value using single-byte offsets.
		/// </summary>
		public int SetRowData(int rowIndex, byte[] data, RfcClient client, bool option, int encodingMode)
		{
			int result;
			if (this.useRowCache)
			{
				result = this.SetBufferedRowData(rowIndex, data);
			}
			else
			{
				int num = 0;
				this.ValidateRowIndex(rowIndex);
				RowSet row = (RowSet)this.rows.F(rowIndex);
				// An empty array sends the row through FinalizeRows instead of clearing and
				// refilling it.
				if (data.Length == 0)
				{
					row.FinalizeRows();
					result = 0;
				}
				else
				{
					// Clear runs before the column check, so the missing-column throw leaves the
					// row already cleared.
					row.Clear();
					if (this.GetColumnCount() == 0)
					{
						throw new DataException(508, "Internal error: Missing column information.");
					}
					// offset only accumulates in mode 2; in the other modes it is recomputed per
					// column from the value stored as the column type, which serves as that
					// column's starting byte offset. For example, type 10 in mode 1 gives offset
					// 20.
					int offset = 0;
					for (int i = 0; i < this.GetColumnCount(); i++)
					{
						int length = this.GetColumnLength(i);
						// Mode 2 rebuilds data in a TextBuffer: for each multibyte lead byte
						// inside this column, length grows by the extra bytes and the same number
						// of spaces is written at the buffer end. A 3-character column holding one
						// 2-byte sequence thus ends up 4 bytes long.
						if (encodingMode == 2)
						{
							TextBuffer buffer = new TextBuffer();
							buffer.WriteBlobOrReset(data);
							int j = 0;
							while (j < length)
							{
								// j steps by whole sequences, so continuation bytes are not
								// counted as characters; offset + j addresses the byte inside the
								// current column.
								int sequenceLength = TableParameterBuilder.GetUtf8SequenceLength(buffer.CharAt(offset + j));
								j += sequenceLength;
								if (sequenceLength > 1)
								{
									int extra = sequenceLength - 1;
									length += extra;
									for (int k = 0; k < extra; k++)
									{
										buffer.WriteChar(' ');
									}
								}
							}
							data = buffer.ToBytes();
							buffer.Clear();
						}
						else if (encodingMode == 1)
						{
							// Each character takes two bytes here, so a column of length 4 at type
							// offset 3 covers bytes 6 through 13.
							length *= 2;
							offset = this.GetColumnType(i) * 2;
						}
						else
						{
							offset = this.GetColumnType(i);
						}
						int dataLength = data.Length;
						byte[] array;
						// ArrayHelper.N gets the full length when data reaches offset + length,
						// only dataLength - offset when data ends inside the column, and is
						// skipped when data ends before it. For example, 10 bytes, offset 8 and
						// length 4 give 2 bytes.
						if (dataLength >= offset + length)
						{
							array = ArrayHelper.N(data, offset, length);
						}
						else if (dataLength > offset)
						{
							array = ArrayHelper.N(data, offset, dataLength - offset);
						}
						else
						{
							array = null;
						}
						// Mode-1 bytes are decoded with BytesToString(..., true) and re-encoded by
						// EncodingHelper.W before being stored.
						if (encodingMode == 1 && array != null)
						{
							string text = ByteConverter.BytesToString(array, 0, array.Length, true);
							array = EncodingHelper.W(text);
						}
						if (array == null)
						{
							array = new byte[0];
						}
						// The declared column length is stored, not the widened length used for
						// slicing in modes 1 and 2.
						row.AddRowWithBlob(this.GetColumnName(i), this.GetColumnLength(i), this.GetColumnScale(i), this.GetColumnFlags(i), this.GetColumnType(i), array, array.Length, client, option);
						// offset advances by the widened length so the next column starts after
						// any extra multibyte bytes of this one.
						if (encodingMode == 2)
						{
							offset += length;
						}
					}
					result = num;
				}
			}
			return result;
		}

		/// <summary>
		/// Hands the record from GetRowData for rowIndex to output.R and returns its result.
		/// </summary>
		public int WriteRowText(int rowIndex, Segment output, RfcClient client)
		{
			int status = output.R(this.GetRowData(rowIndex, client));
			return status;
		}

		/// <summary>
		/// Builds a fixed-width record: before each column, zero bytes fill the record up to that
		/// column's position, the value is encoded by its scale code, and at the end byte 32 fills
		/// up to GetLineLength. In cache mode the stored bytes are returned unchanged.
		/// </summary>
		public byte[] GetRowData(int rowIndex, RfcClient client)
		{
			byte[] result;
			if (this.useRowCache)
			{
				result = this.GetBufferedRowData(rowIndex);
			}
			else
			{
				ByteBuffer record = new ByteBuffer();
				this.ValidateRowIndex(rowIndex);
				RowSet row = (RowSet)this.rows.F(rowIndex);
				if (row == null)
				{
					throw new DataException(508, "Error indexing row in GetRowData.");
				}
				TextBuffer buffer = new TextBuffer();
				for (int i = 0; i < this.GetColumnCount(); i++)
				{
					RfcParameter column = (RfcParameter)row.GetRows().F(i);
					if (column == null)
					{
						throw new DataException(508, "Error building row from column data.");
					}
					buffer.WriteBlobOrReset(column.Data);
					// The record is padded with zero bytes until it reaches the column's
					// position. GetMode here gives the byte offset at which the column must start.
					while (record.Length() < column.GetMode())
					{
						record.AppendByte(0);
					}
					switch (this.GetColumnScale(i))
					{
					// Scale codes 0, 28 and 29 (0 from 'C', 29 from 'g') become text of the column
					// length. Without padWithZeros the text is cut or space-filled by character
					// count: with length 5, "AB" gets three spaces appended and "ABCDEFG" keeps
					// its first five characters.
					case 0:
					case 28:
					case 29:
						// With padWithZeros the text is re-encoded with StringToBytes(..., true)
						// and Unicode spaces are added until the byte length reaches the column
						// length; values already longer are kept whole.
						if (this.padWithZeros)
						{
							buffer.WriteBlobOrReset(ByteConverter.StringToBytes(EncodingHelper.E(buffer.ToBytes()), true));
							while (buffer.GetLength() < this.GetColumnLength(i))
							{
								buffer.WriteBlob(TableParameterBuilder.spaceBytesUnicode);
							}
						}
						else
						{
							string text = EncodingHelper.E(buffer.ToBytes());
							int length = this.GetColumnLength(i);
							TextBuilder builder = new TextBuilder(length);
							if (text.Length > length)
							{
								builder.yy(text, 0, length);
							}
							else
							{
								builder.Md(text);
								for (int j = length - text.Length; j > 0; j--)
								{
									builder.Md(" ");
								}
							}
							buffer.WriteBlobOrReset(EncodingHelper.W(builder.ToString()));
						}
						record.AppendAll(buffer.ToBytes());
						break;
					// Codes 1 and 3 ('D' and 'T') go to PadTo when longer than the column, then
					// get zero-digit bytes, the two-byte form under padWithZeros, until the byte
					// length reaches the column length.
					case 1:
					case 3:
						if (this.padWithZeros)
						{
							buffer.WriteBlobOrReset(ByteConverter.StringToBytes(EncodingHelper.E(buffer.ToBytes()), true));
						}
						if (buffer.GetLength() > this.GetColumnLength(i))
						{
							buffer.PadTo(this.GetColumnLength(i));
						}
						while (buffer.GetLength() < this.GetColumnLength(i))
						{
							buffer.WriteBlob(this.padWithZeros ? TableParameterBuilder.zeroBytesUnicode : TableParameterBuilder.zeroBytes);
						}
						record.AppendAll(buffer.ToBytes());
						break;
					// Code 2 ('P'): with binaryAsString the text is parsed as a double, 0.0 on any
					// parse failure, and written by ToBytesDouble; otherwise an empty value
					// becomes "0" and client.UN converts it into a buffer of GetMaxLength bytes,
					// with BufferOffset passed by reference.
					case 2:
						if (this.binaryAsString)
						{
							double num = 0.0;
							try
							{
								num = double.Parse(buffer.ToText());
							}
							catch (Exception)
							{
							}
							record.AppendAll(ByteConverter.ToBytesDouble(num));
						}
						else
						{
							if (buffer.GetLength() == 0)
							{
								buffer.WriteString("0");
							}
							if (this.padWithZeros)
							{
								buffer.WriteBlobOrReset(ByteConverter.StringToBytes(buffer.ToText(), true));
							}
							byte[] array = new byte[column.GetMaxLength()];
							client.UN(buffer.ToBytes(), buffer.GetLength(), ref column.BufferOffset, array, array.Length);
							record.AppendAll(array);
						}
						break;
					// Code 6 ('N') puts the fill in front of the value: the padding segment is
					// built first and the text is added after it. Without padWithZeros, E receives
					// the missing character count and '0'.
					case 6:
						if (this.padWithZeros)
						{
							buffer.WriteBlobOrReset(ByteConverter.StringToBytes(EncodingHelper.E(buffer.ToBytes()), true));
						}
						if (buffer.GetLength() > this.GetColumnLength(i))
						{
							buffer.PadTo(this.GetColumnLength(i));
						}
						if (buffer.GetLength() < this.GetColumnLength(i))
						{
							Segment padding = new Segment();
							if (!this.padWithZeros)
							{
								padding.E(this.GetColumnLength(i) - buffer.GetLength(), '0');
							}
							else
							{
								// Under padWithZeros the gap is counted in bytes and each zero
								// digit takes two, so a 6-byte gap adds 3 digits and a 7-byte gap
								// also adds 3 by integer division.
								int num2 = (this.GetColumnLength(i) - buffer.GetLength()) / 2;
								for (int k = 0; k < num2; k++)
								{
									padding.N(TableParameterBuilder.zeroBytesUnicode);
								}
							}
							padding.I(buffer.ToText());
							buffer.WriteSegment(padding);
						}
						record.AppendAll(buffer.ToBytes());
						break;
					// Code 7 ('F') is always written by ToBytesDouble, using 0.0 when the text
					// does not parse.
					case 7:
					{
						double num3 = 0.0;
						try
						{
							num3 = double.Parse(buffer.ToText());
						}
						catch (Exception)
						{
						}
						record.AppendAll(ByteConverter.ToBytesDouble(num3));
						break;
					}
					// Codes 8 and 9 ('I' and 's') go through ParseInt and then ToBytesInt32 or
					// ToBytesInt16 with decimalScale and padWithZeros; the cast to short wraps, so
					// 70000 becomes 4464.
					case 8:
						record.AppendAll(ByteConverter.ToBytesInt32(buffer.ParseInt(), this.decimalScale, this.padWithZeros));
						break;
					case 9:
						record.AppendAll(ByteConverter.ToBytesInt16((short)buffer.ParseInt(), this.decimalScale, this.padWithZeros));
						break;
					// Code 10 ('b') keeps only the low byte of the parsed value, so 300 is written
					// as 44.
					case 10:
					{
						byte[] array2 = new byte[1];
						array2[0] = (byte)buffer.ParseInt();
						record.AppendAll(array2);
						break;
					}
					// Any other code, such as 4 from 'X' or -1 from an unknown character, is
					// filled with NUL characters up to the column length and copied as it is.
					default:
						while (buffer.GetLength() < this.GetColumnLength(i))
						{
							buffer.WriteChar('\0');
						}
						record.AppendAll(buffer.ToBytes());
						break;
					}
				}
				// Records shorter than GetLineLength are filled with byte 32; longer ones are left
				// at their length.
				while (record.Length() < this.GetLineLength())
				{
					record.AppendByte(32);
				}
				result = record.ToArray();
			}
			return result;
		}

		/// <summary>
		/// Returns the ByteBuffer contents at rowIndex through ToArray; indexes at or beyond
		/// bufferedRows.p() throw DataException 508.
		/// </summary>
		public byte[] GetBufferedRowData(int rowIndex)
		{
			if (rowIndex >= this.bufferedRows.p())
			{
				throw new DataException(508, "Error indexing row in GetRowData.");
			}
			ByteBuffer buffer = (ByteBuffer)this.bufferedRows.U(rowIndex);
			return buffer.ToArray();
		}

		/// <summary>
		/// Replaces the contents of the buffer at rowIndex with data through AssignAll; the row
		/// must already exist, so callers add it with AddRow first, as AppendRowData does.
		/// </summary>
		public int SetBufferedRowData(int rowIndex, byte[] data)
		{
			int status;
			if (rowIndex >= this.bufferedRows.p())
			{
				throw new DataException(508, "Error indexing row in GetRowData.");
			}
			ByteBuffer buffer = (ByteBuffer)this.bufferedRows.U(rowIndex);
			buffer.AssignAll(data);
			status = 0;
			return status;
		}

		/// <summary>
		/// Pushes rows into a native parameter. Without createNew the existing handle is looked up
		/// by tableName under parentHandle; with it a handle is created from the type named by
		/// dataTypeName and attached to the parent under the tableName argument. A table gets one
		/// native row per RowSet after DeleteAllRowsCall, and a structure is written from row 0
		/// only.
		/// </summary>
		public void BindTableParameter(string functionName, string parentName, RfcConnection connection, IntPtr parentHandle, bool createNew, string tableName, bool isTable)
		{
			IntPtr handle = IntPtr.Zero;
			RfcClient.RfcReturnCode rc = RfcClient.RfcReturnCode.RFC_OK;
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			if (!createNew)
			{
				if (isTable)
				{
					rc = connection.GetTableCall(functionName, parentName, this.dataTypeName, parentHandle, this.tableName, ref handle, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || handle == IntPtr.Zero)
					{
						throw connection.CreateNetWeaverException(808, "Can't get table parameter handle, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
				else
				{
					rc = connection.t(functionName, parentName, this.dataTypeName, parentHandle, this.tableName, ref handle, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || handle == IntPtr.Zero)
					{
						throw connection.CreateNetWeaverException(808, "Can't get structure parameter handle, structure name: " + this.tableName + ".", ref errorInfo);
					}
				}
				this.nativeHandle = handle;
			}
			else
			{
				// A new handle needs a name to attach under; it is stored in tableName before any
				// native call, so error messages and row names use it.
				if (tableName == null || tableName.Length == 0)
				{
					throw new DataException(802, "Please set table name so that the table could be set as a table cell value or a parameter value, table type: " + this.dataTypeName + ".");
				}
				this.tableName = tableName;
				IntPtr typeHandle = connection.GetTypeDescCall(functionName, connection.ConnectionHandle, this.dataTypeName, ref errorInfo);
				if (errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || typeHandle == IntPtr.Zero)
				{
					throw connection.CreateNetWeaverException(808, "Can't get table parameter type, data type: " + this.dataTypeName + ".", ref errorInfo);
				}
				if (isTable)
				{
					this.nativeHandle = connection.CloneStructureCall(typeHandle, ref errorInfo);
					if (errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || this.nativeHandle == IntPtr.Zero)
					{
						throw connection.CreateNetWeaverException(808, "Can't create table handler, table type: " + this.dataTypeName + ".", ref errorInfo);
					}
					// handle takes the created value so the row-writing code below uses the same
					// handle in both branches.
					handle = this.nativeHandle;
					rc = connection.r(functionName, parentName, this.dataTypeName, parentHandle, this.tableName, handle, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, "Error when setting table handler, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
				else
				{
					this.nativeHandle = connection.CreateStructureCall(typeHandle, ref errorInfo);
					if (errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || this.nativeHandle == IntPtr.Zero)
					{
						throw connection.CreateNetWeaverException(808, "Can't create structure handler, data type: " + this.dataTypeName + ".", ref errorInfo);
					}
					handle = this.nativeHandle;
					rc = connection.SetStructureCall(functionName, parentName, this.dataTypeName, parentHandle, this.tableName, handle, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, "Error when setting structure handle, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
			}
			// Rows held here are appended only after DeleteAllRowsCall succeeds; rows in the cache
			// store are not written.
			if (isTable)
			{
				rc = connection.DeleteAllRowsCall(functionName, this.tableName, handle, ref errorInfo);
				if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
				{
					throw connection.CreateNetWeaverException(802, "Error when deleting data in table parameter, table name: " + this.tableName + ".", ref errorInfo);
				}
				for (int i = 0; i < this.rows.p(); i++)
				{
					// Each appended row handle must be non-zero, and WriteRowToNative then fills
					// it from the RowSet at the same index.
					IntPtr rowHandle = connection.AppendNewRowCall(functionName, this.tableName, handle, ref errorInfo);
					if (rowHandle == IntPtr.Zero || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(808, "Error creating row in table type parameter, table name: " + this.tableName + ".", ref errorInfo);
					}
					this.WriteRowToNative(functionName, i, connection, (RowSet)this.rows.F(i), rowHandle);
				}
			}
			else
			{
				// A structure is filled from rows.F(0) into nativeHandle, so row 0 must exist
				// before binding.
				this.WriteRowToNative(functionName, 0, connection, (RowSet)this.rows.F(0), this.nativeHandle);
			}
		}

		/// <summary>
		/// Writes each entry of one RowSet to a native row by type code: text codes send
		/// characters, float codes a parsed double, integer codes a narrowed ParseInt result, codes
		/// 23 and 24 raw bytes, and other codes the bytes with their length. Code 14 is skipped,
		/// and codes 5 and 17 recurse into the builder indexed by GetColumnSize with createNew
		/// true.
		/// </summary>
		private void WriteRowToNative(string functionName, int rowIndex, RfcConnection connection, RowSet row, IntPtr rowHandle)
		{
			RfcClient.RfcReturnCode rc = RfcClient.RfcReturnCode.RFC_OK;
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			// rowName joins tableName and the index, for example "ITEMS_3", and is passed to every
			// native setter together with the entry name.
			string rowName = this.tableName + "_" + rowIndex;
			for (int i = 0; i < row.RowCount(); i++)
			{
				string name = row.GetText(i);
				int typeCode = row.GetInt(i);
				TextBuffer buffer = new TextBuffer();
				buffer.WriteBlobOrReset(row.GetBlob(i));
				switch (typeCode)
				{
				case 0:
				case 6:
				case 29:
				case 30:
				{
					char[] chars = buffer.ToText().ToCharArray();
					rc = connection.k(functionName, rowName, rowHandle, name, chars, (uint)chars.Length, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Error setting row data in table type parameter, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					break;
				}
				case 1:
				case 3:
				{
					char[] array = buffer.ToText().ToCharArray();
					// For codes 1 and 3 an empty value is replaced by eight '0' characters before
					// it is sent.
					if (array.Length == 0)
					{
						array = "00000000".ToCharArray();
					}
					rc = connection.k(functionName, rowName, rowHandle, name, array, (uint)array.Length, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Error setting row data in table type parameter, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					break;
				}
				// Codes 2 and 7 are parsed and sent as doubles; text that does not parse is sent
				// as 0.0.
				case 2:
				case 7:
				{
					double value = 0.0;
					try
					{
						value = double.Parse(buffer.ToText());
					}
					catch (Exception)
					{
						value = 0.0;
					}
					rc = connection.H(functionName, rowName, rowHandle, name, value, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Error setting row data in table type parameter, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					break;
				}
				// Codes 8, 9 and 10 send ParseInt narrowed to int, short or byte; the narrowing
				// wraps, so 300 reaches code 10 as 44.
				case 8:
					rc = connection.SetIntCall(functionName, rowName, rowHandle, name, buffer.ParseInt(), ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Error setting row data in table type parameter, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					break;
				case 9:
					rc = connection.SetInt2Call(functionName, rowName, rowHandle, name, (short)buffer.ParseInt(), ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Error setting row data in table type parameter, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					break;
				case 10:
					rc = connection.r(functionName, rowName, rowHandle, name, (byte)buffer.ParseInt(), ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Error setting row data in table type parameter, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					break;
				case 14:
					break;
				case 5:
					// When GetColumnSize gives -1 nothing is written for this entry; otherwise it
					// is the index of a builder from connection.GetTable, which binds its own rows
					// under this row handle using name as its table name.
					if (row.GetColumnSize(i) != -1)
					{
						connection.GetTable(row.GetColumnSize(i)).BindTableParameter(functionName, rowName, connection, rowHandle, true, name, true);
					}
					break;
				case 17:
					if (row.GetColumnSize(i) != -1)
					{
						connection.GetTable(row.GetColumnSize(i)).BindTableParameter(functionName, rowName, connection, rowHandle, true, name, false);
					}
					break;
				case 23:
					rc = connection.t(functionName, rowName, rowHandle, name, buffer.ToBytes(), ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, "Fill type ptDecF16 parameter value error, table name: " + this.tableName + ".", ref errorInfo);
					}
					break;
				case 24:
					rc = connection.Z(functionName, rowName, rowHandle, name, buffer.ToBytes(), ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, "Fill type ptDecF34 parameter value error, table name: " + this.tableName + ".", ref errorInfo);
					}
					break;
				default:
					rc = connection.g(functionName, rowName, rowHandle, name, buffer.ToBytes(), (uint)buffer.GetLength(), ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Error setting row data in table type parameter, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Loads a native table or structure into this builder. The handle is nativeHandle when
		/// useExistingHandle is set, otherwise it is looked up under parentHandle and stored in
		/// nativeHandle. Each table row is read into a new RowSet and reported through OnTableData
		/// and OnColumnData.
		/// </summary>
		public void FetchTableParameter(string functionName, string parentName, RfcConnection connection, IntPtr parentHandle, bool useExistingHandle, bool isTable)
		{
			IntPtr handle = IntPtr.Zero;
			RfcClient.RfcReturnCode rc = RfcClient.RfcReturnCode.RFC_OK;
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			if (useExistingHandle)
			{
				handle = this.nativeHandle;
			}
			else
			{
				if (isTable)
				{
					rc = connection.GetTableCall(functionName, parentName, this.dataTypeName, parentHandle, this.tableName, ref handle, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || handle == IntPtr.Zero)
					{
						throw connection.CreateNetWeaverException(808, "Can't get table parameter handle, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
				else
				{
					rc = connection.t(functionName, parentName, this.dataTypeName, parentHandle, this.tableName, ref handle, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || handle == IntPtr.Zero)
					{
						throw connection.CreateNetWeaverException(808, "Can't get structure parameter handle, structure name: " + this.tableName + ".", ref errorInfo);
					}
				}
				this.nativeHandle = handle;
			}
			// SelectedTable and SelectedRow are set to this builder's index and the current row
			// before the callbacks; a nested fetch inside ReadRowFromNative sets them again for
			// the nested builder.
			connection.SelectedTable = connection.Tables.IndexOf(this);
			if (isTable)
			{
				this.EnsureRowCount(0);
				uint rowCount = 0u;
				rc = connection.UA(functionName, this.tableName, handle, ref rowCount, ref errorInfo);
				if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
				{
					throw connection.CreateNetWeaverException(802, "Can't get table parameter row count, table name: " + this.tableName + ".", ref errorInfo);
				}
				// MoveToFirstRowCall runs only when rows exist, and the loop moves forward after
				// every row but the last, so n rows take n - 1 MoveToNextRowCall calls.
				if (rowCount != 0u)
				{
					rc = connection.MoveToFirstRowCall(functionName, this.tableName, handle, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || handle == IntPtr.Zero)
					{
						throw connection.CreateNetWeaverException(802, "Can't move table parameter to first row, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
				for (uint rowIndex = 0u; rowIndex < rowCount; rowIndex += 1u)
				{
					IntPtr rowHandle = connection.DestroyStructureCall(handle, ref errorInfo);
					if (errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || rowHandle == IntPtr.Zero)
					{
						throw connection.CreateNetWeaverException(808, string.Concat(new object[]
						{
							"Can't get table parameter row handle, table name: ",
							this.tableName,
							", row index: ",
							rowIndex,
							"."
						}), ref errorInfo);
					}
					// AddRow builds a RowSet from the current columns, which ReadRowFromNative
					// then fills from the native row handle.
					this.AddRow();
					connection.SelectedRow = this.rows.p() - 1;
					RowSet row = (RowSet)this.rows.F(connection.SelectedRow);
					this.ReadRowFromNative(functionName, (int)rowIndex, connection, row, rowHandle, ref errorInfo);
					// OnTableData gets the record of row 0 only when GetIncludeTableRows is set
					// and null otherwise; OnColumnData then gets every entry of the new row.
					connection.OnTableData(this.GetTableName(), connection.GetIncludeTableRows() ? this.GetRowData(0, connection) : null);
					for (int i = 0; i < row.RowCount(); i++)
					{
						RfcParameter column = (RfcParameter)row.GetRows().U(i);
						connection.OnColumnData(this.GetTableName(), column.GetName(), column.GetTypeCode(), column.GetMaxLength(), column.GetData());
					}
					// With GetParseTables false, EnsureRowCount(0) runs after the callbacks for
					// every row.
					if (!connection.GetParseTables())
					{
						this.EnsureRowCount(0);
					}
					if (rowIndex != rowCount - 1u)
					{
						rc = connection.MoveToNextRowCall(handle, ref errorInfo);
						if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || handle == IntPtr.Zero)
						{
							throw connection.CreateNetWeaverException(802, "Can't move table parameter to next row, table name: " + this.tableName + ".", ref errorInfo);
						}
					}
				}
			}
			else
			{
				// A structure reuses row 0, which must already exist, and reports its entries
				// through OnColumnData without an OnTableData call.
				RowSet row = (RowSet)this.rows.F(0);
				this.ReadRowFromNative(functionName, 0, connection, row, this.nativeHandle, ref errorInfo);
				connection.SelectedRow = 0;
				for (int i = 0; i < row.RowCount(); i++)
				{
					RfcParameter column = (RfcParameter)row.GetRows().U(i);
					connection.OnColumnData(this.GetTableName(), column.GetName(), column.GetTypeCode(), column.GetMaxLength(), column.GetData());
				}
			}
		}

		/// <summary>
		/// Shared scratch buffer for fixed-width reads: it grows to the largest size requested and
		/// is reused, so the characters must be copied out, as the string constructor in
		/// ReadRowFromNative does, before the next call.
		/// </summary>
		private char[] GetCharBuffer(int size)
		{
			if (this.charBuffer == null || this.charBuffer.Length < size)
			{
				this.charBuffer = new char[size];
			}
			return this.charBuffer;
		}

		/// <summary>
		/// Fills each entry of a RowSet from a native row by type code, storing results in
		/// column.Data and also in Text when IsProcessLogged is true. Nested codes 5 and 17 either
		/// recurse into the builder indexed by GetColumnSize or, at -1, register a new builder with
		/// AddTable, bind its index into the row and fetch it.
		/// </summary>
		private void ReadRowFromNative(string functionName, int rowIndex, RfcConnection connection, RowSet row, IntPtr rowHandle, ref RfcNative.ErrorInfo errorInfo)
		{
			RfcClient.RfcReturnCode rc = RfcClient.RfcReturnCode.RFC_OK;
			string rowName = this.tableName + "_" + rowIndex;
			for (int i = 0; i < row.RowCount(); i++)
			{
				string name = row.GetText(i);
				int typeCode = row.GetInt(i);
				RfcParameter column = (RfcParameter)row.GetRows().F(i);
				switch (typeCode)
				{
				// Code 29 has no fixed width, so its length is asked for first and a buffer of
				// length + 1 characters is used; only the length returned by the read is kept.
				case 29:
				{
					uint length = 0u;
					rc = connection.GetStringLengthCall(rowHandle, name, ref length, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get parameter length error, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					char[] chars = new char[length + 1u];
					rc = connection.p(functionName, rowName, rowHandle, name, chars, (uint)chars.Length, ref length, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get table column value error, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					string stringValue = new string(chars, 0, (int)length);
					if (connection.IsProcessLogged())
					{
						column.Text = stringValue;
					}
					column.Data = EncodingHelper.W(stringValue);
					break;
				}
				case 0:
				case 1:
				case 3:
				case 6:
				case 30:
				{
					uint num = 0u;
					// Fixed-width codes read into the shared buffer sized MaxLength + 1, and only
					// the count returned in num becomes the string.
					char[] array = this.GetCharBuffer(column.MaxLength + 1);
					rc = connection.p(functionName, rowName, rowHandle, name, array, (uint)array.Length, ref num, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get table column value error, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					string text = new string(array, 0, (int)num);
					// Code 6 drops leading zeros but keeps at least one character: "000120"
					// becomes "120" and "000" becomes "0".
					if (typeCode == 6)
					{
						while (text.Length > 1 && text[0] == '0')
						{
							text = text.Substring(1);
						}
					}
					if (connection.IsProcessLogged())
					{
						column.Text = text;
					}
					column.Data = EncodingHelper.W(text);
					break;
				}
				case 2:
				case 7:
				{
					double num2 = 0.0;
					rc = connection.m(functionName, rowName, rowHandle, name, ref num2, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get table column value error, table name: ",
							this.tableName,
							", column name: ",
							name,
							"."
						}), ref errorInfo);
					}
					// Doubles are stored as their ToString text encoded by EncodingHelper.W, the
					// text form that GetRowData and WriteRowToNative parse back with double.Parse.
					column.Data = EncodingHelper.W(num2.ToString());
					break;
				}
				case 5:
					if (row.GetColumnSize(i) != -1)
					{
						connection.GetTable(row.GetColumnSize(i)).FetchTableParameter(functionName, rowName, connection, rowHandle, true, true);
					}
					else
					{
						IntPtr value = IntPtr.Zero;
						// With no stored index the nested handle is fetched by name with an empty
						// type name; a zero handle leaves the entry without a nested builder.
						rc = connection.GetTableCall(functionName, rowName, "", rowHandle, name, ref value, ref errorInfo);
						if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
						{
							throw connection.CreateNetWeaverException(802, string.Concat(new string[]
							{
								"Get table column value error, table name: ",
								this.tableName,
								", column name: ",
								name,
								"."
							}), ref errorInfo);
						}
						if (value != IntPtr.Zero)
						{
							IntPtr tableType = connection.DescribeTypeCall(functionName, rowName, value, ref errorInfo);
							if (errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || tableType == IntPtr.Zero)
							{
								throw connection.CreateNetWeaverException(808, "Can't get table type column failed, column name: " + name + ".", ref errorInfo);
							}
							uint num3 = 0u;
							uint num4 = 0u;
							rc = connection.GetTypeLengthCall(functionName, rowName, tableType, ref num3, ref num4, ref errorInfo);
							if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
							{
								throw connection.CreateNetWeaverException(802, "Error getting table line length.", ref errorInfo);
							}
							// AddTable appends the new builder, so its index is GetTableCount() -
							// 1; binding that index into the row lets later calls reach it through
							// GetColumnSize.
							connection.AddTable(name, (int)num3, tableType, true);
							int tableIndex = connection.GetTableCount() - 1;
							row.BindInt(i, tableIndex);
							TableParameterBuilder nested = connection.GetTable(tableIndex);
							nested.SetNativeHandle(value);
							nested.FetchTableParameter(functionName, this.tableName, connection, rowHandle, true, true);
						}
					}
					break;
				case 8:
				{
					int num6 = 0;
					rc = connection.V(functionName, rowName, rowHandle, name, ref num6, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get type ptInt table column value error, table name: ",
							this.tableName,
							", column name: ",
							name,
							"."
						}), ref errorInfo);
					}
					// Integers are stored as decimal text encoded by EncodingHelper.H, so -5 is
					// stored as the text "-5".
					column.Data = EncodingHelper.H(string.Concat(new object[]
					{
						num6
					}));
					break;
				}
				case 9:
				{
					short num7 = 0;
					rc = connection.X(functionName, rowName, rowHandle, name, ref num7, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get type ptInt2 table column value error, table name: ",
							this.tableName,
							", column name: ",
							name,
							"."
						}), ref errorInfo);
					}
					column.Data = EncodingHelper.H(string.Concat(new object[]
					{
						num7
					}));
					break;
				}
				case 10:
				{
					byte b = 0;
					rc = connection.GetInt1Call(functionName, rowName, rowHandle, name, ref b, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get type ptInt1 table column value error, table name: ",
							this.tableName,
							", column name: ",
							name,
							"."
						}), ref errorInfo);
					}
					column.Data = EncodingHelper.H(string.Concat(new object[]
					{
						b
					}));
					break;
				}
				case 14:
					break;
				case 17:
					if (row.GetColumnSize(i) != -1)
					{
						connection.GetTable(row.GetColumnSize(i)).FetchTableParameter(functionName, rowName, connection, rowHandle, true, false);
					}
					else
					{
						IntPtr value2 = IntPtr.Zero;
						rc = connection.t(functionName, rowName, "", rowHandle, name, ref value2, ref errorInfo);
						if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
						{
							throw connection.CreateNetWeaverException(802, string.Concat(new string[]
							{
								"Get table column value error, table name: ",
								this.tableName,
								", column name: ",
								name,
								"."
							}), ref errorInfo);
						}
						if (value2 != IntPtr.Zero)
						{
							IntPtr tableType = connection.DescribeTypeCall(functionName, rowName, value2, ref errorInfo);
							if (errorInfo.i != RfcClient.RfcReturnCode.RFC_OK || tableType == IntPtr.Zero)
							{
								throw connection.CreateNetWeaverException(808, "Can't get structure type column failed, column name: " + name + ".", ref errorInfo);
							}
							uint num8 = 0u;
							uint num9 = 0u;
							rc = connection.GetTypeLengthCall(functionName, rowName, tableType, ref num8, ref num9, ref errorInfo);
							if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
							{
								throw connection.CreateNetWeaverException(802, "Error getting structure line length.", ref errorInfo);
							}
							connection.AddTable(name, (int)num8, tableType, false);
							int tableIndex = connection.GetTableCount() - 1;
							row.BindInt(i, tableIndex);
							TableParameterBuilder nested = connection.GetTable(tableIndex);
							nested.SetNativeHandle(value2);
							nested.FetchTableParameter(functionName, rowName, connection, rowHandle, true, false);
						}
					}
					break;
				case 23:
				{
					// Codes 23 and 24 are read as 8- and 16-byte arrays and stored without
					// conversion.
					byte[] array2 = new byte[8];
					rc = connection.A(functionName, rowName, rowHandle, name, array2, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get table column value error, table name: ",
							this.tableName,
							", column name: ",
							name,
							"."
						}), ref errorInfo);
					}
					column.Data = array2;
					break;
				}
				case 24:
				{
					byte[] array3 = new byte[16];
					rc = connection.g(functionName, rowName, rowHandle, name, array3, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get table column value error, table name: ",
							this.tableName,
							", column name: ",
							name,
							"."
						}), ref errorInfo);
					}
					column.Data = array3;
					break;
				}
				default:
				{
					// Other codes read up to MaxLength bytes and keep only the num10 bytes
					// reported, so Data can be shorter than MaxLength.
					byte[] bytes = new byte[column.MaxLength];
					uint num10 = 0u;
					rc = connection.U(functionName, rowName, rowHandle, name, bytes, (uint)column.MaxLength, ref num10, ref errorInfo);
					if (rc != RfcClient.RfcReturnCode.RFC_OK || errorInfo.i != RfcClient.RfcReturnCode.RFC_OK)
					{
						throw connection.CreateNetWeaverException(802, string.Concat(new string[]
						{
							"Get table column value error, table name: ",
							this.tableName,
							", row name: ",
							name,
							"."
						}), ref errorInfo);
					}
					column.Data = new byte[num10];
					Array.Copy(bytes, 0L, column.Data, 0L, num10);
					break;
				}
				}
			}
		}

		/// <summary>
		/// Returns rows.F(rowIndex) from the RowSet store without ValidateRowIndex; cache-mode rows
		/// are not reached here.
		/// </summary>
		public RowSet GetRow(int rowIndex)
		{
			RowSet row = (RowSet)this.rows.F(rowIndex);
			return row;
		}

		/// <summary>
		/// Writes an opening tag named after the table, every row as an item element through
		/// WriteRowsXml with writeBare true, then the closing tag.
		/// </summary>
		public int WriteXml(Segment output, RfcConnection connection)
		{
			int status = 0;
			output.c('<');
			output.I(this.GetTableName());
			output.c('>');
			this.WriteRowsXml(output, connection, true);
			output.I("</");
			output.I(this.GetTableName());
			output.c('>');
			return status;
		}

		public int WriteRowsXml(Segment output, RfcConnection connection, bool writeBare)
		{
			int status = this.WriteRowItems(output, false, connection, writeBare);
			return status;
		}

		/// <summary>
		/// With firstRowOnly false each RowSet is wrapped in &lt;item&gt;; with true only row 0 is
		/// written, with no &lt;item&gt; around it.
		/// </summary>
		public int WriteRowItems(Segment output, bool firstRowOnly, RfcConnection connection, bool writeBare)
		{
			int status = 0;
			if (!firstRowOnly)
			{
				for (int i = 0; i < this.rows.p(); i++)
				{
					RowSet row = (RowSet)this.rows.F(i);
					output.I("<item>");
					this.WriteRowXml(output, row, connection, writeBare);
					output.I("</item>");
				}
			}
			else
			{
				RowSet row = (RowSet)this.rows.F(0);
				this.WriteRowXml(output, row, connection, writeBare);
			}
			return status;
		}

		/// <summary>
		/// Writes one row's columns, grouping consecutive columns by description: when the
		/// description changes, the previous group element is closed and a new one opened, and the
		/// last group is closed after the loop. Descriptions "", "A", "A", "B" give column 0 bare,
		/// columns 1 and 2 inside &lt;A&gt;, and column 3 inside &lt;B&gt;.
		/// </summary>
		private int WriteRowXml(Segment output, RowSet row, RfcConnection connection, bool writeBare)
		{
			int status = 0;
			Segment value = new Segment();
			Segment group = new Segment();
			for (int i = 0; i < this.GetColumnCount(); i++)
			{
				RfcParameter column = (RfcParameter)row.GetRows().F(i);
				if (!group.t(this.GetColumnDescription(i)))
				{
					if (group.F() > 0)
					{
						output.I("</");
						output.I(group.R());
						output.c('>');
					}
					group.J(this.GetColumnDescription(i));
					if (group.F() > 0)
					{
						output.c('<');
						output.I(group.R());
						output.c('>');
					}
				}
				// Code 4 ('X') copies the raw data, code 5 ('h') its data text or, when that is
				// empty and the column has an index, the nested builder's rows; only the remaining
				// codes pass through EscapeXml.
				if (column.GetTypeCode() == 4)
				{
					value.G(column.GetData(), column.GetData().Length);
				}
				else if (column.GetTypeCode() == 5)
				{
					value.J(column.GetDataText());
					if (connection != null && value.F() <= 0 && column.GetIndex() >= 0)
					{
						this.WriteNestedTable(value, column.GetIndex(), connection);
					}
				}
				else
				{
					value.J(column.GetDataText());
					TableParameterBuilder.EscapeXml(value);
				}
				// A lone column under writeBare, or a column without a name, is written as bare
				// text with no element around it.
				bool singleColumn = writeBare && this.GetColumnCount() == 1;
				if (!singleColumn && column.GetNameLength() > 0)
				{
					output.c('<');
					output.I(column.GetName());
					output.c('>');
				}
				output.I(value.R());
				if (!singleColumn && column.GetNameLength() > 0)
				{
					output.I("</");
					output.I(column.GetName());
					output.c('>');
				}
			}
			if (group.F() > 0)
			{
				output.I("</");
				output.I(group.R());
				output.c('>');
			}
			return status;
		}

		/// <summary>
		/// Negative indexes write nothing; otherwise the nested builder's rows are written into
		/// output as item elements.
		/// </summary>
		private void WriteNestedTable(Segment output, int tableIndex, RfcConnection connection)
		{
			if (tableIndex < 0)
			{
				return;
			}
			TableParameterBuilder nested = connection.GetTable(tableIndex);
			nested.WriteRowsXml(output, connection, true);
		}

		/// <summary>
		/// Loads the XML text of xml into a new XmlNavigator and reads every row from the element
		/// named after the table.
		/// </summary>
		public int WriteXPath(Segment xml, bool keepText)
		{
			int status = 0;
			XmlNavigator navigator = new XmlNavigator(null, new object());
			navigator.D(true);
			navigator.Mb(xml.R());
			this.WriteXPathSet(navigator, keepText);
			return status;
		}

		public int WriteXPathSet(XmlNavigator navigator, bool keepText)
		{
			int status = this.WriteXPathRoot(navigator, false, keepText);
			return status;
		}

		/// <summary>
		/// The path is "/" plus the table name, for example "/ITEMS"; ReadFromXPath then reads from
		/// that position.
		/// </summary>
		public int WriteXPathRoot(XmlNavigator navigator, bool singleRow, bool keepText)
		{
			int status = 0;
			Segment path = new Segment();
			path.J("/");
			path.I(this.GetTableName());
			navigator.MI("ResolveXPathOnSet=false");
			navigator.Z(path.R());
			this.ReadFromXPath(navigator, singleRow, keepText);
			return status;
		}

		/// <summary>
		/// singleRow brings the store to exactly one row and reads row 0; otherwise EnsureRowCount
		/// takes navigator.t() and row i is read from the 1-based path, so i = 0 uses "/[1]".
		/// </summary>
		private int ReadFromXPath(XmlNavigator navigator, bool singleRow, bool keepText)
		{
			int status = 0;
			if (!StringUtil2.CZ(navigator.b()))
			{
				if (singleRow)
				{
					this.EnsureRowCount(1);
					RowSet row = (RowSet)this.rows.F(0);
					this.ReadRowFromXPath(navigator, row, keepText);
				}
				else
				{
					this.EnsureRowCount(navigator.t());
					string value = navigator.Y();
					for (int i = 0; i < this.GetRowCount(); i++)
					{
						RowSet row = (RowSet)this.rows.F(i);
						navigator.Z(value + "/[" + (i + 1) + "]");
						this.ReadRowFromXPath(navigator, row, keepText);
					}
				}
			}
			return status;
		}

		/// <summary>
		/// Reads from a SOAP request: the path is the first child of /Envelope/Body followed by the
		/// table name, and rows are then read as in ReadFromXPath.
		/// </summary>
		public int WriteSoapBody(SoapRequest request, bool singleRow, bool keepText)
		{
			int status = 0;
			Segment path = new Segment();
			path.J("/Envelope/Body/[1]/");
			path.I(this.GetTableName());
			XmlNavigator navigator = new XmlNavigator(null, null);
			navigator.MI("ResolveXPathOnSet=false");
			navigator.Mb(EncodingHelper.E(request.FF()));
			navigator.Z(path.ToString());
			this.ReadFromXPath(navigator, singleRow, keepText);
			return status;
		}

		/// <summary>
		/// A row node may hold an item element, which is stepped into when present; each column
		/// path is the row path, the description as an extra step when non-empty, then the column
		/// name, for example "/ITEMS/[2]/item/HEAD/ID".
		/// </summary>
		private int ReadRowFromXPath(XmlNavigator navigator, RowSet row, bool keepText)
		{
			int status = 0;
			row.FinalizeRows();
			string text = navigator.Y();
			if (navigator.MA(text + "/item"))
			{
				text += "/item";
				navigator.Z(text);
			}
			for (int i = 0; i < this.GetColumnCount(); i++)
			{
				RfcParameter column = (RfcParameter)row.GetRows().F(i);
				string xPath = text;
				if (this.GetColumnDescriptionLength(i) > 0)
				{
					xPath = text + "/" + this.GetColumnDescription(i);
					navigator.Z(xPath);
				}
				// The name step is skipped only for a single column at a node where navigator.t()
				// is 0, so a lone column can be read straight from the row node.
				if (this.GetColumnCount() != 1 || navigator.t() != 0)
				{
					xPath = xPath + "/" + column.GetName();
					navigator.Z(xPath);
				}
				this.ReadColumnFromXPath(navigator, column, keepText);
			}
			return status;
		}

		/// <summary>
		/// Stores the node text by type code: 1 loses '-' and 3 loses ':' characters, 5 is rebuilt
		/// as an XML fragment, text codes 0, 28, 29 and 30 use SetString, and 4 and all other codes
		/// store bytes. keepText also keeps the node text through SetText.
		/// </summary>
		private void ReadColumnFromXPath(XmlNavigator navigator, RfcParameter column, bool keepText)
		{
			Segment value = new Segment();
			value.J(navigator.ck());
			int num = column.GetTypeCode();
			if (num == 4)
			{
				value.Y();
				column.SetBytesRange(value.p(), 0, value.F());
			}
			else if (num == 1)
			{
				TableParameterBuilder.StripDashes(value);
				column.SetStringLimited(value.R(), value.F());
			}
			else if (num == 3)
			{
				TableParameterBuilder.StripColons(value);
				column.SetStringLimited(value.R(), value.F());
			}
			else if (num == 5)
			{
				value.J(TableParameterBuilder.BuildXmlFragment(navigator));
				column.SetStringLimited(value.R(), value.F());
			}
			else if (num == 0 || num == 28 || num == 29 || num == 30)
			{
				column.SetString(value.R());
			}
			else
			{
				column.SetBytesRange(value.p(), 0, value.F());
			}
			if (keepText)
			{
				column.SetText(navigator.ck());
			}
		}

		/// <summary>
		/// Removes every '-' from text in place, so "12-34-5" becomes "12345".
		/// </summary>
		public static void StripDashes(Segment text)
		{
			Segment stripped = new Segment();
			for (int i = 0; i < text.F(); i++)
			{
				if (text.NY(i) != '-')
				{
					stripped.c(text.NY(i));
				}
			}
			text.J(stripped.R());
		}

		/// <summary>
		/// Removes every ':' from text in place, so "1:2:3" becomes "123".
		/// </summary>
		public static void StripColons(Segment text)
		{
			Segment stripped = new Segment();
			for (int i = 0; i < text.F(); i++)
			{
				if (text.NY(i) != ':')
				{
					stripped.c(text.NY(i));
				}
			}
			text.J(stripped.R());
		}

		/// <summary>
		/// Rebuilds the current node as XML text: a node where navigator.t() is 0 writes its text
		/// between the tags, otherwise each 1-based child is visited and rebuilt recursively.
		/// </summary>
		public static string BuildXmlFragment(XmlNavigator navigator)
		{
			TextBuilder builder = new TextBuilder();
			string value = navigator.b();
			builder.Md("<");
			builder.Md(value);
			builder.Md(">");
			if (navigator.t() == 0)
			{
				builder.Md(navigator.ck());
			}
			else
			{
				string text = navigator.Y();
				for (int i = 0; i < navigator.t(); i++)
				{
					navigator.Z(text + "/[" + (i + 1) + "]");
					builder.Md(TableParameterBuilder.BuildXmlFragment(navigator));
				}
			}
			builder.Md("</");
			builder.Md(value);
			builder.Md(">");
			return builder.ToString();
		}

		/// <summary>
		/// Replaces text in place with the result of StringUtil2.vP; WriteRowXml applies it to
		/// ordinary column values.
		/// </summary>
		public static void EscapeXml(Segment text)
		{
			Segment escaped = new Segment();
			escaped.I(StringUtil2.vP(text.R()));
			text.Z(escaped);
		}

		/// <summary>
		/// Gives the UTF-8 sequence length from a lead byte, using only the low 8 bits of value:
		/// 0xxxxxxx gives 1, 11110xxx 4, 1110xxxx 3, 110xxxxx 2, and continuation bytes 10xxxxxx
		/// give 1. For example, 0xC3 gives 2 and 0xE2 gives 3.
		/// </summary>
		public static int GetUtf8SequenceLength(char value)
		{
			value = (char)(value & 255);
			int result;
			if ((value & 128) == 0)
			{
				result = 1;
			}
			else if ((value & 240) == 240)
			{
				result = 4;
			}
			else if ((value & 224) == 224)
			{
				result = 3;
			}
			else if ((value & 192) == 192)
			{
				result = 2;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// 'u' and 'v' share 17, and any unlisted character gives -1, which GetRowData handles in
		/// its default branch.
		/// </summary>
		public static int CharToTypeCode(char typeChar)
		{
			int result;
			switch (typeChar)
			{
			case 'C':
				result = 0;
				break;
			case 'D':
				result = 1;
				break;
			case 'P':
				result = 2;
				break;
			case 'T':
				result = 3;
				break;
			case 'X':
				result = 4;
				break;
			case 'h':
				result = 5;
				break;
			case 'N':
				result = 6;
				break;
			case 'F':
				result = 7;
				break;
			case 'I':
				result = 8;
				break;
			case 's':
				result = 9;
				break;
			case 'b':
				result = 10;
				break;
			case 'u':
			case 'v':
				result = 17;
				break;
			case 'g':
				result = 29;
				break;
			case 'y':
				result = 30;
				break;
			default:
				result = -1;
				break;
			}
			return result;
		}

		/// <summary>
		/// Minimum record length for GetRowData; 0 means no trailing fill.
		/// </summary>
		private int lineLength;

		/// <summary>
		/// Handed to each new RowSet and to the integer encoders; it is not stored per column.
		/// </summary>
		private int decimalScale;

		private bool padWithZeros;

		private bool binaryAsString;

		/// <summary>
		/// false keeps RowSets in rows; true keeps raw records in bufferedRows.
		/// </summary>
		private bool useRowCache;

		private bool keepNulls = true;

		private string tableName = "";

		private string parameterName = "";

		/// <summary>
		/// One RowSet per row, used when useRowCache is false and by every native and XML path.
		/// </summary>
		private RowValues rows = new RowValues();

		/// <summary>
		/// One ByteBuffer per row, used only when useRowCache is true.
		/// </summary>
		private RowValues bufferedRows = new RowValues();

		private string dataTypeName = "";

		/// <summary>
		/// Set by BindTableParameter, FetchTableParameter or SetNativeHandle; Reset leaves it
		/// unchanged.
		/// </summary>
		private IntPtr nativeHandle = IntPtr.Zero;

		/// <summary>
		/// Position i in each column list belongs to column i, and the column count comes from this
		/// list.
		/// </summary>
		private ObjectList columnNames = new ObjectList();

		private IntList columnTypes = new IntList();

		private IntList columnLengths = new IntList();

		/// <summary>
		/// Holds the code from CharToTypeCode when columns come through AddColumnDefinition;
		/// GetRowData switches on it.
		/// </summary>
		private IntList columnScales = new IntList();

		private IntList columnFlags = new IntList();

		private ObjectList columnDescriptions = new ObjectList();

		private ObjectList columnTags = new ObjectList();

		/// <summary>
		/// Fill bytes for the digit 0 in single-byte and Unicode form and a Unicode space, built
		/// once and shared by every instance.
		/// </summary>
		private static byte[] zeroBytes = ByteConverter.StringToBytes("0", false);

		private static byte[] zeroBytesUnicode = ByteConverter.StringToBytes("0", true);

		private static byte[] spaceBytesUnicode = ByteConverter.StringToBytes(" ", true);

		/// <summary>
		/// Created and grown on demand by GetCharBuffer and reused between reads.
		/// </summary>
		private char[] charBuffer;
	}
}
