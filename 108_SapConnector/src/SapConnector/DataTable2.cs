/*
 * Holds a table's column layout and its rows, and moves row data between three forms: fixed-layout
 * byte records, native table or structure handles reached through RfcConnection, and XML or SOAP
 * text. Column attributes live in six parallel lists indexed by column, and FlushRow copies them
 * into every new QueryResult row, so columns must be added before rows are created. The direct
 * flag switches storage to raw RowBuffer entries in pendingRows, where ParseRow and BuildRowData
 * only store and return bytes. BindTableParameter and FillRowValues push rows into native handles,
 * FetchTableParameter and ReadRowValues pull them back, and both recurse into nested tables looked
 * up with connection.GetTable.
 */
using System;

namespace SapConnector
{
	/// <summary>
	/// Apart from ColumnTypeFromCode, the getters and WriteRowValue, the int-returning methods here
	/// return 0 on every path; errors are reported by throwing RfcException, either directly or
	/// through connection.BuildNetWeaverException.
	/// </summary>
	internal sealed class DataTable2 : RfcParamBase
	{
		/// <summary>
		/// Maps a one-letter column type code to the integer type that the switch in BuildRowData
		/// branches on. The match is case-sensitive, 'u' and 'v' share 17, and any other letter
		/// gives -1, which lands in BuildRowData's default branch.
		/// </summary>
		public static int ColumnTypeFromCode(char code)
		{
			int result;
			switch (code)
			{
			case 'C':
				result = 0;
				break;
			case 'D':
				result = 1;
				break;
			case 'F':
				result = 7;
				break;
			case 'I':
				result = 8;
				break;
			case 'N':
				result = 6;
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
			case 'b':
				result = 10;
				break;
			case 'g':
				result = 29;
				break;
			case 'h':
				result = 5;
				break;
			case 's':
				result = 9;
				break;
			case 'u':
			case 'v':
				result = 17;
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

		public DataTable2()
		{
			// Field initializers already hold the values Reset assigns; the constructor runs Reset
			// so a new table starts in the same state as a reset one.
			this.Reset();
		}

		/// <summary>
		/// Clears the column layout, both row stores, the decimal and padding settings and both
		/// names; direct and handle are not touched, so a reset table keeps its storage mode and
		/// its native handle.
		/// </summary>
		public int Reset()
		{
			this.rowLength = 0;
			this.rows.Clear();
			this.columnNames.G();
			this.columnPrecisions.G();
			this.columnScales.G();
			this.columnTypeCodes.G();
			this.columnFlags.G();
			this.columnDefaults.G();
			this.decimalPlaces = 0;
			this.padded = false;
			this.pendingRows.Clear();
			this.tableName = "";
			this.typeName = "";
			return 0;
		}

		/// <summary>
		/// True routes FlushRow, GetRowCount, EnsureRowCount, ParseRow and BuildRowData to
		/// pendingRows of raw RowBuffer bytes; false routes them to rows of QueryResult objects.
		/// The two stores are kept separately and neither is converted into the other, so set this
		/// before adding rows.
		/// </summary>
		public int SetDirect(bool direct)
		{
			this.direct = direct;
			return 0;
		}

		/// <summary>
		/// Negative lengths throw with code -1; zero is accepted and means BuildRowData adds no
		/// trailing fill.
		/// </summary>
		public int SetRowLength(int length)
		{
			bool flag = length < 0;
			if (flag)
			{
				throw new RfcException(-1, "Invalid table line length.");
			}
			this.rowLength = length;
			return 0;
		}

		public int SetTableName(string name)
		{
			this.tableName = name;
			return 0;
		}

		public int GetRowLength()
		{
			int result = this.rowLength;
			return result;
		}

		public string GetTableName()
		{
			string result = this.tableName;
			return result;
		}

		public string GetTypeName()
		{
			string result = this.typeName;
			return result;
		}

		public int SetTypeName(string name)
		{
			this.typeName = name;
			return 0;
		}

		/// <summary>
		/// Set by BindTableParameter or FetchTableParameter when they look up or create a native
		/// table, or by SetHandle for nested tables read later with useHandle true.
		/// </summary>
		public IntPtr GetHandle()
		{
			IntPtr result = this.handle;
			return result;
		}

		public int SetHandle(IntPtr handle)
		{
			this.handle = handle;
			return 0;
		}

		/// <summary>
		/// Uses flags 0 and an empty default; the default string also serves as the XML group
		/// element name in WriteXmlRow and as a path segment in ReadModelRow and ReadSoapRow, so an
		/// empty one puts the column directly under its row.
		/// </summary>
		public int AddColumn(string name, int precision, int scale, char typeCode)
		{
			int result = this.AddColumnWithFlags(name, precision, scale, 0, typeCode, "");
			return result;
		}

		/// <summary>
		/// The letter goes through ColumnTypeFromCode, so an unknown letter is stored as -1 rather
		/// than rejected.
		/// </summary>
		public int AddColumnWithFlags(string name, int precision, int scale, int flags, char typeCode, string columnDefault)
		{
			int result = this.AddColumnRaw(name, precision, scale, flags, DataTable2.ColumnTypeFromCode(typeCode), columnDefault);
			return result;
		}

		/// <summary>
		/// Each attribute goes to its own list, and the getters below read all six lists by the
		/// same column index, so columns must be added through this method to keep the lists
		/// aligned. Rows that already exist are not given the new column; only rows built later by
		/// FlushRow include it.
		/// </summary>
		public int AddColumnRaw(string name, int precision, int scale, int flags, int typeCode, string columnDefault)
		{
			int result = 0;
			this.columnNames.T(name);
			this.columnPrecisions.O(precision);
			this.columnScales.O(scale);
			this.columnTypeCodes.O(typeCode);
			this.columnFlags.O(flags);
			this.columnDefaults.T(columnDefault);
			return result;
		}

		public string ReadColumnName(int index)
		{
			string result = this.columnNames.A(index);
			return result;
		}

		public int GetColumnPrecision(int index)
		{
			int result = this.columnPrecisions.c(index);
			return result;
		}

		public int GetColumnScale(int index)
		{
			int result = this.columnScales.c(index);
			return result;
		}

		public int GetColumnTypeCode(int index)
		{
			int result = this.columnTypeCodes.c(index);
			return result;
		}

		public int GetColumnFlags(int index)
		{
			int result = this.columnFlags.c(index);
			return result;
		}

		public string GetColumnDefault(int index)
		{
			string result = this.columnDefaults.A(index);
			return result;
		}

		/// <summary>
		/// ReadModelRow and ReadSoapRow use this to decide whether a group segment goes into the
		/// element path.
		/// </summary>
		public int GetColumnDefaultLength(int index)
		{
			int result = this.columnDefaults.h(index);
			return result;
		}

		/// <summary>
		/// The count comes from the names list alone, relying on AddColumnRaw having filled every
		/// list together.
		/// </summary>
		public int GetColumnCount()
		{
			int result = this.columnNames.h();
			return result;
		}

		/// <summary>
		/// Adds one row. In direct mode it is a bare RowBuffer; otherwise a QueryResult receives
		/// the current padded and decimalPlaces settings plus one entry per column, taken from the
		/// column layout as it stands at this moment.
		/// </summary>
		public int FlushRow()
		{
			bool flag = this.direct;
			int result;
			if (flag)
			{
				this.pendingRows.Add(new RowBuffer());
				result = 0;
			}
			else
			{
				int num = 0;
				QueryResult row = new QueryResult();
				row.SetEnabled(this.padded);
				row.SetSequence(this.decimalPlaces);
				for (int i = 0; i < this.GetColumnCount(); i++)
				{
					row.AddRow(this.ReadColumnName(i), this.GetColumnScale(i), this.GetColumnTypeCode(i), this.GetColumnFlags(i), this.GetColumnPrecision(i));
				}
				this.rows.B(row);
				result = num;
			}
			return result;
		}

		public int LoadRow(byte[] data, RfcNativeBinding binding)
		{
			// Applies conversion and treats the data as non-Unicode.
			int result = this.LoadRowWithOptions(data, binding, true, false);
			return result;
		}

		public int LoadRowWithOptions(byte[] data, RfcNativeBinding binding, bool applyConversion, bool unicode)
		{
			int result = 0;
			// FlushRow must run first, because ParseRow then targets GetRowCount() - 1, the row
			// just added: loading into an empty table fills row 0, and a table of 3 rows gets row
			// index 3.
			this.FlushRow();
			this.ParseRow(this.GetRowCount() - 1, data, binding, applyConversion, unicode);
			return result;
		}

		/// <summary>
		/// Counts only the store that the direct flag selects.
		/// </summary>
		internal int GetRowCount()
		{
			bool flag = this.direct;
			int result;
			if (flag)
			{
				result = this.pendingRows.h();
			}
			else
			{
				result = this.rows.h();
			}
			return result;
		}

		/// <summary>
		/// When count is at most h() of the active store, count is passed to V on that store;
		/// otherwise FlushRow runs until h() reaches count, so the added rows get the current
		/// column layout. FetchTableParameter calls this with 0 before rebuilding its rows.
		/// </summary>
		internal int EnsureRowCount(int count)
		{
			int result = 0;
			bool flag = this.direct;
			if (flag)
			{
				bool flag2 = count <= this.pendingRows.h();
				if (flag2)
				{
					this.pendingRows.V(count);
				}
				else
				{
					while (this.pendingRows.h() < count)
					{
						this.FlushRow();
					}
				}
			}
			else
			{
				bool flag3 = count <= this.rows.h();
				if (flag3)
				{
					this.rows.V(count);
				}
				else
				{
					while (this.rows.h() < count)
					{
						this.FlushRow();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copied into each QueryResult that FlushRow creates afterwards and passed to the integer
		/// converters in BuildRowData; rows built earlier keep the value they were given.
		/// </summary>
		internal int SetDecimalPlaces(int value)
		{
			this.decimalPlaces = value;
			return 0;
		}

		/// <summary>
		/// Reaches later rows through SetEnabled in FlushRow and switches BuildRowData to its
		/// encoded branches, where text is re-encoded and fill uses encoded characters.
		/// </summary>
		internal int SetPadded(bool value)
		{
			this.padded = value;
			return 0;
		}

		/// <summary>
		/// Throws 432 for negative indexes and for any index not below GetRowCount, such as 3 in a
		/// table of 3 rows.
		/// </summary>
		internal int CheckRowIndex(int index)
		{
			bool flag = index < 0 || index >= this.GetRowCount();
			if (flag)
			{
				throw new RfcException(432, "Invalid Row Index.");
			}
			return 0;
		}

		public int ParseRow(int rowIndex, byte[] data, RfcNativeBinding binding, bool applyConversion, bool unicode)
		{
			// In direct mode the bytes are stored unchanged in the pending row. Otherwise the
			// row's fields are rebuilt from data, each column cut out using its precision and
			// scale values.
			bool flag = this.direct;
			int result;
			if (flag)
			{
				result = this.SetPendingRowData(rowIndex, data);
			}
			else
			{
				int num = 0;
				ByteBuffer buffer = new ByteBuffer();
				// Index checking is done only in this branch; direct mode relies on the
				// upper-bound check in SetPendingRowData.
				this.CheckRowIndex(rowIndex);
				buffer.V(data);
				QueryResult row = (QueryResult)this.rows.L(rowIndex);
				// Empty input resets the row's fields instead of being parsed, and this happens
				// before the column check, so an empty record never raises 508.
				bool flag2 = buffer.J() == 0;
				if (flag2)
				{
					row.ResetAllRows();
					result = 0;
				}
				else
				{
					row.ClearRows();
					// A non-empty record with no columns defined throws 508, since nothing
					// describes how to split it.
					bool flag3 = this.GetColumnCount() == 0;
					if (flag3)
					{
						throw new RfcException(508, "Internal error: Missing column information.");
					}
					// Each column is located by its own precision value; no offset carries over
					// from one column to the next.
					for (int i = 0; i < this.GetColumnCount(); i++)
					{
						ByteBuffer value = new ByteBuffer();
						int num2 = this.GetColumnPrecision(i);
						int num3 = this.GetColumnScale(i);
						// In Unicode mode both values are doubled for two bytes per character:
						// precision 5 and scale 10 become 10 and 20.
						bool flag4 = unicode;
						if (flag4)
						{
							num2 *= 2;
							num3 *= 2;
						}
						// The full scale is used only when J() reaches precision plus scale. A
						// short record yields what remains: precision 4, scale 6 and J() of 8 pass
						// 8 - 4 = 4. When J() does not exceed precision, value.A() is called
						// instead.
						bool flag5 = buffer.J() >= num2 + num3;
						if (flag5)
						{
							value.Y(buffer.m(num2), num3);
						}
						else
						{
							bool flag6 = buffer.J() > num2;
							if (flag6)
							{
								value.Y(buffer.m(num2), buffer.J() - num2);
							}
							else
							{
								value.A();
							}
						}
						// Unicode bytes are decoded to a string and re-encoded with
						// BufferHelper.Id, so the row stores the same byte form that the
						// non-Unicode path does.
						bool flag7 = unicode;
						if (flag7)
						{
							string text = NativeConvert.DecodeString(value.F(), 0, value.J(), true);
							value.V(BufferHelper.Id(text));
						}
						// The column list's undoubled precision and scale are passed here, not the
						// doubled ones.
						row.AddRowWithData(this.ReadColumnName(i), this.GetColumnScale(i), this.GetColumnTypeCode(i), this.GetColumnFlags(i), this.GetColumnPrecision(i), value.F(), binding, applyConversion);
					}
					result = num;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns whatever output.c reports for the built bytes, not a fixed 0.
		/// </summary>
		public int WriteRowValue(int rowIndex, TextBuffer3 output, RfcNativeBinding binding)
		{
			int result = output.c(this.BuildRowData(rowIndex, binding));
			return result;
		}

		public byte[] BuildRowData(int rowIndex, RfcNativeBinding binding)
		{
			// Direct mode returns the stored bytes as they are. Otherwise each field's value bytes
			// are shaped to its column type and width, and the record is then filled with byte 32,
			// the ASCII space code, until U() reaches GetRowLength().
			bool flag = this.direct;
			byte[] result;
			if (flag)
			{
				result = this.GetPendingRowData(rowIndex);
			}
			else
			{
				RowBuffer rowData = new RowBuffer();
				this.CheckRowIndex(rowIndex);
				QueryResult row = (QueryResult)this.rows.L(rowIndex);
				// Null row or field lookups throw 508 instead of producing a short record.
				bool flag2 = row == null;
				if (flag2)
				{
					throw new RfcException(508, "Error indexing row in GetRowData.");
				}
				ByteBuffer buffer = new ByteBuffer();
				for (int i = 0; i < this.GetColumnCount(); i++)
				{
					RfcField field = (RfcField)row.GetRows().L(i);
					bool flag3 = field == null;
					if (flag3)
					{
						throw new RfcException(508, "Error building row from column data.");
					}
					buffer.V(field.valueBytes);
					// Before each column's bytes, rowData gets c(0) calls until U() reaches that
					// field's GetScale() value.
					while (rowData.U() < field.GetScale())
					{
						rowData.c(0);
					}
					// Types 0, 28 and 29 are filled with spaces, 1 and 3 with zeros, 6 with zeros
					// placed ahead of the text, 2 goes through the binding converter, 7 to 10 are
					// numeric conversions, and every other code is filled with NUL characters.
					switch (this.GetColumnTypeCode(i))
					{
					case 0:
					case 28:
					case 29:
					{
						// In padded mode the text goes through BufferHelper.U and is re-encoded
						// with EncodeString(..., true) before it is measured, so the width checks
						// below compare encoded bytes with the column scale.
						bool flag4 = this.padded;
						if (flag4)
						{
							buffer.s(BufferHelper.U(buffer.F()));
							buffer.V(NativeConvert.EncodeString(buffer.x(), true));
						}
						// Text wider than the scale is cut to it with z; narrower text gets
						// encoded spaces until J() reaches the scale.
						bool flag5 = buffer.J() > this.GetColumnScale(i);
						if (flag5)
						{
							buffer.z(this.GetColumnScale(i));
						}
						while (buffer.J() < this.GetColumnScale(i))
						{
							buffer.U(NativeConvert.EncodeString(" ", this.padded));
						}
						rowData.h(buffer.F());
						break;
					}
					case 1:
					case 3:
					{
						// Same shaping as the text case above, but the fill is encoded "0"
						// characters.
						bool flag4 = this.padded;
						if (flag4)
						{
							buffer.s(BufferHelper.U(buffer.F()));
							buffer.V(NativeConvert.EncodeString(buffer.x(), true));
						}
						bool flag5 = buffer.J() > this.GetColumnScale(i);
						if (flag5)
						{
							buffer.z(this.GetColumnScale(i));
						}
						while (buffer.J() < this.GetColumnScale(i))
						{
							buffer.U(NativeConvert.EncodeString("0", this.padded));
						}
						rowData.h(buffer.F());
						break;
					}
					case 6:
					{
						bool flag4 = this.padded;
						if (flag4)
						{
							buffer.s(BufferHelper.U(buffer.F()));
							buffer.V(NativeConvert.EncodeString(buffer.x(), true));
						}
						bool flag5 = buffer.J() > this.GetColumnScale(i);
						if (flag5)
						{
							buffer.z(this.GetColumnScale(i));
						}
						// Short numeric text gets zeros ahead of it. In padded mode the shortfall
						// is halved to count two-byte encoded zeros: scale 10 and J() of 6 add (10
						// - 6) / 2 = 2 of them, and an odd shortfall of 5 also adds 2. Otherwise
						// the full difference, 4, is passed to prefix with '0'.
						bool flag6 = buffer.J() < this.GetColumnScale(i);
						if (flag6)
						{
							TextBuffer3 prefix = new TextBuffer3();
							bool flag7 = this.padded;
							if (flag7)
							{
								int num2 = (this.GetColumnScale(i) - buffer.J()) / 2;
								for (int k = 0; k < num2; k++)
								{
									prefix.B(NativeConvert.EncodeString("0", true));
								}
							}
							else
							{
								prefix.x(this.GetColumnScale(i) - buffer.J(), '0');
							}
							// The existing text goes into prefix after the fill, and buffer then
							// takes prefix through N.
							prefix.J(buffer.x());
							buffer.N(prefix);
						}
						rowData.h(buffer.F());
						break;
					}
					case 2:
					{
						// An empty value becomes "0" so the converter always receives a number.
						bool flag6 = buffer.J() == 0;
						if (flag6)
						{
							buffer.s("0");
						}
						bool flag7 = this.padded;
						if (flag7)
						{
							buffer.V(NativeConvert.EncodeString(buffer.x(), true));
						}
						// The output array is sized by field.GetLength(), not by the column scale,
						// and field.api is passed by reference to binding.O.
						byte[] array = new byte[field.GetLength()];
						binding.O(buffer.F(), buffer.J(), ref field.api, array, array.Length);
						rowData.h(array);
						break;
					}
					case 7:
					{
						// double.Parse uses the current culture; unparsable or empty text leaves
						// 0.0 without error.
						double num = 0.0;
						try
						{
							num = double.Parse(buffer.x());
						}
						catch (Exception)
						{
						}
						rowData.h(NativeConvert.ToBytesDouble(num));
						break;
					}
					case 8:
						rowData.h(NativeConvert.ToBytes32(buffer.U(), this.decimalPlaces, this.padded));
						break;
					case 9:
						// The cast to short runs unchecked, so values outside its range wrap:
						// 40000 becomes -25536.
						rowData.h(NativeConvert.ToBytes16((short)buffer.U(), this.decimalPlaces, this.padded));
						break;
					case 10:
					{
						byte[] array2 = new byte[1];
						// Only the low byte survives the cast: 300 becomes 44.
						array2[0] = (byte)buffer.U();
						rowData.h(array2);
						break;
					}
					default:
						// Unknown codes, -1 from ColumnTypeFromCode included, are filled with '\0'
						// up to the scale and never cut, so longer values keep their full width.
						while (buffer.J() < this.GetColumnScale(i))
						{
							buffer.Q('\0');
						}
						rowData.h(buffer.F());
						break;
					}
				}
				// Fill is only ever added; a record already longer than GetRowLength() is returned
				// at its own size.
				while (rowData.U() < this.GetRowLength())
				{
					rowData.c(32);
				}
				result = rowData.O();
			}
			return result;
		}

		public byte[] GetPendingRowData(int rowIndex)
		{
			// Only the upper bound is checked here, and the error text names GetRowData for reads
			// and writes alike.
			bool flag = rowIndex >= this.pendingRows.h();
			if (flag)
			{
				throw new RfcException(508, "Error indexing row in GetRowData.");
			}
			RowBuffer rowData = (RowBuffer)this.pendingRows.O(rowIndex);
			return rowData.O();
		}

		public int SetPendingRowData(int rowIndex, byte[] data)
		{
			// Replaces the bytes of an existing pending row; pending rows are created only by
			// FlushRow, so call it or EnsureRowCount first.
			bool flag = rowIndex >= this.pendingRows.h();
			if (flag)
			{
				throw new RfcException(508, "Error indexing row in GetRowData.");
			}
			RowBuffer rowData = (RowBuffer)this.pendingRows.O(rowIndex);
			rowData.O(data);
			return 0;
		}

		/// <summary>
		/// Pushes this table's rows into a native parameter. With create false it looks up the
		/// existing table or structure handle under parentHandle by typeName and tableName; with
		/// create true it requires name, adopts it as tableName, fetches the type description,
		/// creates a new table or structure and attaches it to the parent. In both cases the handle
		/// is stored in handle and then filled.
		/// </summary>
		public void BindTableParameter(string functionName, string parentName, RfcConnection connection, IntPtr parentHandle, bool create, string name, bool isTable)
		{
			IntPtr zero = IntPtr.Zero;
			RfcNativeBinding.SapResult rc = RfcNativeBinding.SapResult.RFC_OK;
			NativeTypes.NativeErrorInfo errorInfo = default(NativeTypes.NativeErrorInfo);
			// A non-OK return code, a non-OK errorInfo.W or a zero handle throws 808. The name
			// argument is not used on this path.
			bool flag = !create;
			IntPtr intPtr;
			if (flag)
			{
				bool flag2 = isTable;
				if (flag2)
				{
					rc = connection.k(functionName, parentName, this.typeName, parentHandle, this.tableName, ref zero, ref errorInfo);
					bool flag3 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || zero == IntPtr.Zero;
					if (flag3)
					{
						throw connection.BuildNetWeaverException(808, "Can't get table parameter handle, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
				else
				{
					rc = connection.A(functionName, parentName, this.typeName, parentHandle, this.tableName, ref zero, ref errorInfo);
					bool flag4 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || zero == IntPtr.Zero;
					if (flag4)
					{
						throw connection.BuildNetWeaverException(808, "Can't get structure parameter handle, structure name: " + this.tableName + ".", ref errorInfo);
					}
				}
				this.handle = zero;
			}
			else
			{
				// A created table is attached to its parent under this name, so null and empty
				// both throw 802.
				bool flag5 = name == null || name.Length == 0;
				if (flag5)
				{
					throw new RfcException(802, "Please set table name so that the table could be set as a table cell value or a parameter value, table type: " + this.typeName + ".");
				}
				this.tableName = name;
				// The type description is looked up by typeName on the connection's own handle and
				// feeds InvokeCreateTable or InvokeCreateStructure below.
				intPtr = connection.InvokeGetTypeDesc(functionName, connection.ConnectionHandle, this.typeName, ref errorInfo);
				bool flag6 = errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || intPtr == IntPtr.Zero;
				if (flag6)
				{
					throw connection.BuildNetWeaverException(808, "Can't get table parameter type, data type: " + this.typeName + ".", ref errorInfo);
				}
				bool flag7 = isTable;
				if (flag7)
				{
					this.handle = connection.InvokeCreateTable(intPtr, ref errorInfo);
					bool flag8 = errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || this.handle == IntPtr.Zero;
					if (flag8)
					{
						throw connection.BuildNetWeaverException(808, "Can't create table handler, table type: " + this.typeName + ".", ref errorInfo);
					}
					// The new handle is also put in zero so the shared fill code after the branch
					// uses the same variable for created and looked-up tables.
					zero = this.handle;
					rc = connection.g(functionName, parentName, this.typeName, parentHandle, this.tableName, zero, ref errorInfo);
					bool flag9 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag9)
					{
						throw connection.BuildNetWeaverException(802, "Error when setting table handler, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
				else
				{
					this.handle = connection.InvokeCreateStructure(intPtr, ref errorInfo);
					bool flag10 = errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || this.handle == IntPtr.Zero;
					if (flag10)
					{
						throw connection.BuildNetWeaverException(808, "Can't create structure handler, data type: " + this.typeName + ".", ref errorInfo);
					}
					zero = this.handle;
					rc = connection.H(functionName, parentName, this.typeName, parentHandle, this.tableName, zero, ref errorInfo);
					bool flag11 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag11)
					{
						throw connection.BuildNetWeaverException(802, "Error when setting structure handle, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
			}
			// For tables, InvokeDeleteAllRows runs first so the native table ends up with exactly
			// this table's rows, in order, each appended and then filled. Structures take only row
			// 0, written straight into handle.
			bool flag12 = isTable;
			if (flag12)
			{
				rc = connection.InvokeDeleteAllRows(functionName, this.tableName, zero, ref errorInfo);
				bool flag13 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
				if (flag13)
				{
					throw connection.BuildNetWeaverException(802, "Error when deleting data in table parameter, table name: " + this.tableName + ".", ref errorInfo);
				}
				// The loop reads rows, so only QueryResult rows are sent.
				for (int i = 0; i < this.rows.h(); i++)
				{
					intPtr = connection.InvokeAppendNewRow(functionName, this.tableName, zero, ref errorInfo);
					bool flag14 = intPtr == IntPtr.Zero || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag14)
					{
						throw connection.BuildNetWeaverException(808, "Error creating row in table type parameter, table name: " + this.tableName + ".", ref errorInfo);
					}
					QueryResult row = (QueryResult)this.rows.L(i);
					this.FillRowValues(functionName, i, connection, row, intPtr);
				}
			}
			else
			{
				QueryResult row2 = (QueryResult)this.rows.L(0);
				this.FillRowValues(functionName, 0, connection, row2, this.handle);
			}
		}

		/// <summary>
		/// Writes each field of one row into rowHandle, picking the setter by the field's type
		/// value from row.GetInt(i). The label tableName_rowIndex, such as ITEMS_2 for row 2 of
		/// table ITEMS, goes with every call and serves as the parent name for nested tables. A
		/// non-OK return code or errorInfo.W throws 802.
		/// </summary>
		private void FillRowValues(string functionName, int rowIndex, RfcConnection connection, QueryResult row, IntPtr rowHandle)
		{
			RfcNativeBinding.SapResult rc = RfcNativeBinding.SapResult.RFC_OK;
			NativeTypes.NativeErrorInfo errorInfo = default(NativeTypes.NativeErrorInfo);
			string text = this.tableName + "_" + rowIndex;
			for (int i = 0; i < row.GetCount(); i++)
			{
				string text2 = row.GetString(i);
				int num = row.GetInt(i);
				ByteBuffer buffer = new ByteBuffer();
				buffer.V(row.GetBytes(i));
				switch (num)
				{
				// Types 2 and 7 are sent as doubles; text that double.Parse rejects under the
				// current culture is sent as 0.0.
				case 2:
				case 7:
				{
					double num2 = 0.0;
					try
					{
						num2 = double.Parse(buffer.x());
					}
					catch (Exception)
					{
						num2 = 0.0;
					}
					rc = connection.p(functionName, text, rowHandle, text2, num2, ref errorInfo);
					bool flag = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag)
					{
						throw connection.BuildNetWeaverException(802, "Error setting row data in table type parameter, table name: " + this.tableName + ", row name: " + text2 + ".", ref errorInfo);
					}
					break;
				}
				case 5:
				{
					// GetColumnSize here holds an index into the connection's table list, and -1
					// means no nested table is attached, so the column is skipped. Otherwise the
					// nested table is created fresh under this row, named after the field.
					bool flag2 = row.GetColumnSize(i) == -1;
					if (!flag2)
					{
						DataTable2 table = connection.GetTable(row.GetColumnSize(i));
						table.BindTableParameter(functionName, text, connection, rowHandle, true, text2, true);
					}
					break;
				}
				case 8:
					rc = connection.l(functionName, text, rowHandle, text2, buffer.U(), ref errorInfo);
					if (rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK)
					{
						throw connection.BuildNetWeaverException(802, "Error setting row data in table type parameter, table name: " + this.tableName + ", row name: " + text2 + ".", ref errorInfo);
					}
					break;
				case 9:
					// The short and byte casts wrap out-of-range values the same way they do in
					// BuildRowData.
					rc = connection.b(functionName, text, rowHandle, text2, (short)buffer.U(), ref errorInfo);
					if (rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK)
					{
						throw connection.BuildNetWeaverException(802, "Error setting row data in table type parameter, table name: " + this.tableName + ", row name: " + text2 + ".", ref errorInfo);
					}
					break;
				case 10:
					rc = connection.T(functionName, text, rowHandle, text2, (byte)buffer.U(), ref errorInfo);
					if (rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK)
					{
						throw connection.BuildNetWeaverException(802, "Error setting row data in table type parameter, table name: " + this.tableName + ", row name: " + text2 + ".", ref errorInfo);
					}
					break;
				// Type 14 is skipped here and in ReadRowValues, so such columns are never
				// transferred.
				case 14:
					break;
				case 17:
				{
					// Same index rule as type 5, but bound with isTable false, so only the nested
					// structure's row 0 is written.
					bool flag2 = row.GetColumnSize(i) == -1;
					if (!flag2)
					{
						DataTable2 table2 = connection.GetTable(row.GetColumnSize(i));
						table2.BindTableParameter(functionName, text, connection, rowHandle, true, text2, false);
					}
					break;
				}
				// Types 23 and 24 hand the raw value bytes over unchanged.
				case 23:
					rc = connection.J(functionName, text, rowHandle, text2, buffer.F(), ref errorInfo);
					if (rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK)
					{
						throw connection.BuildNetWeaverException(802, "Fill type ptDecF16 parameter value error, table name: " + this.tableName + ".", ref errorInfo);
					}
					break;
				case 24:
					rc = connection.f(functionName, text, rowHandle, text2, buffer.F(), ref errorInfo);
					if (rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK)
					{
						throw connection.BuildNetWeaverException(802, "Fill type ptDecF34 parameter value error, table name: " + this.tableName + ".", ref errorInfo);
					}
					break;
				case 0:
				case 1:
				case 3:
				case 6:
				case 29:
				case 30:
				{
					// Character types are sent as a char array whose length is the string's
					// character count.
					char[] array = buffer.x().ToCharArray();
					rc = connection.m(functionName, text, rowHandle, text2, array, (uint)array.Length, ref errorInfo);
					if (rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK)
					{
						throw connection.BuildNetWeaverException(802, "Error setting row data in table type parameter, table name: " + this.tableName + ", row name: " + text2 + ".", ref errorInfo);
					}
					break;
				}
				default:
					// Every other type is sent as raw bytes with J() as the count.
					rc = connection.d(functionName, text, rowHandle, text2, buffer.F(), (uint)buffer.J(), ref errorInfo);
					if (rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK)
					{
						throw connection.BuildNetWeaverException(802, "Error setting row data in table type parameter, table name: " + this.tableName + ", row name: " + text2 + ".", ref errorInfo);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Reads a native table or structure into this table. With useHandle false the handle is
		/// looked up under parentHandle and stored; with useHandle true the stored handle is used,
		/// which nested reads set beforehand through SetHandle or an earlier bind.
		/// </summary>
		public void FetchTableParameter(string functionName, string parentName, RfcConnection connection, IntPtr parentHandle, bool useHandle, bool isTable)
		{
			IntPtr zero = IntPtr.Zero;
			RfcNativeBinding.SapResult rc = RfcNativeBinding.SapResult.RFC_OK;
			NativeTypes.NativeErrorInfo errorInfo = default(NativeTypes.NativeErrorInfo);
			bool flag = !useHandle;
			if (flag)
			{
				bool flag2 = isTable;
				if (flag2)
				{
					rc = connection.k(functionName, parentName, this.typeName, parentHandle, this.tableName, ref zero, ref errorInfo);
					bool flag3 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || zero == IntPtr.Zero;
					if (flag3)
					{
						throw connection.BuildNetWeaverException(808, "Can't get table parameter handle, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
				else
				{
					rc = connection.A(functionName, parentName, this.typeName, parentHandle, this.tableName, ref zero, ref errorInfo);
					bool flag4 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || zero == IntPtr.Zero;
					if (flag4)
					{
						throw connection.BuildNetWeaverException(808, "Can't get structure parameter handle, structure name: " + this.tableName + ".", ref errorInfo);
					}
				}
				this.handle = zero;
			}
			else
			{
				zero = this.handle;
			}
			bool flag5 = isTable;
			if (flag5)
			{
				// The table is rebuilt from index 0: EnsureRowCount(0) first, then one FlushRow
				// per native row, each read into the row at the native row's index. The move to
				// the first row is skipped for an empty table, and the move to the next row is
				// skipped after the last one.
				this.EnsureRowCount(0);
				uint num = 0U;
				rc = connection.m(functionName, this.tableName, zero, ref num, ref errorInfo);
				bool flag6 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
				if (flag6)
				{
					throw connection.BuildNetWeaverException(802, "Can't get table parameter row count, table name: " + this.tableName + ".", ref errorInfo);
				}
				bool flag7 = num != 0U;
				if (flag7)
				{
					rc = connection.InvokeMoveToFirstRow(functionName, this.tableName, zero, ref errorInfo);
					bool flag8 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || zero == IntPtr.Zero;
					if (flag8)
					{
						throw connection.BuildNetWeaverException(802, "Can't move table parameter to first row, table name: " + this.tableName + ".", ref errorInfo);
					}
				}
				uint num2 = 0U;
				while (num2 < num)
				{
					IntPtr intPtr = connection.InvokeGetCurrentRow(zero, ref errorInfo);
					bool flag9 = errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || intPtr == IntPtr.Zero;
					if (flag9)
					{
						throw connection.BuildNetWeaverException(808, string.Concat(new object[]
						{
							"Can't get table parameter row handle, table name: ",
							this.tableName,
							", row index: ",
							num2,
							"."
						}), ref errorInfo);
					}
					this.FlushRow();
					QueryResult row = (QueryResult)this.rows.L((int)num2);
					this.ReadRowValues(functionName, (int)num2, connection, row, intPtr);
					bool flag10 = num2 != num - 1U;
					if (flag10)
					{
						rc = connection.InvokeMoveToNextRow(zero, ref errorInfo);
						bool flag11 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || zero == IntPtr.Zero;
						if (flag11)
						{
							throw connection.BuildNetWeaverException(802, "Can't move table parameter to next row, table name: " + this.tableName + ".", ref errorInfo);
						}
					}
					num2 += 1U;
				}
			}
			else
			{
				// Structures are read into row 0, which must already exist because this branch
				// adds no row.
				QueryResult row2 = (QueryResult)this.rows.L(0);
				this.ReadRowValues(functionName, 0, connection, row2, this.handle);
			}
		}

		/// <summary>
		/// Reads each field of one row from rowHandle into the matching RfcField, picking the
		/// getter by the field's type value, and stores the result in field.valueBytes. The label
		/// tableName_rowIndex goes with every call and serves as the parent name for nested reads.
		/// </summary>
		private void ReadRowValues(string functionName, int rowIndex, RfcConnection connection, QueryResult row, IntPtr rowHandle)
		{
			RfcNativeBinding.SapResult rc = RfcNativeBinding.SapResult.RFC_OK;
			NativeTypes.NativeErrorInfo errorInfo = default(NativeTypes.NativeErrorInfo);
			string text = this.tableName + "_" + rowIndex;
			for (int i = 0; i < row.GetCount(); i++)
			{
				string text2 = row.GetString(i);
				int num = row.GetInt(i);
				RfcField field = (RfcField)row.GetRows().L(i);
				switch (num)
				{
				case 0:
				case 1:
				case 3:
				case 6:
				case 29:
				case 30:
				{
					// The receive string holds two slots per declared length plus one, so length
					// 10 gives 21, and only the num2 characters reported back are kept.
					string text3 = new string(new char[field.length * 2 + 1]);
					uint num2 = 0U;
					rc = connection.InvokeGetString(functionName, text, rowHandle, text2, text3, (uint)text3.Length, ref num2, ref errorInfo);
					bool flag = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag)
					{
						throw connection.BuildNetWeaverException(802, "Get table column value error, table name: " + this.tableName + ", row name: " + text2 + ".", ref errorInfo);
					}
					string text4 = text3.Substring(0, (int)num2);
					// Type 6 drops leading zeros but keeps the last character: "000120" becomes
					// "120" and "000" becomes "0".
					bool flag2 = num == 6;
					if (flag2)
					{
						while (text4[0] == '0' && text4.Length > 1)
						{
							text4 = text4.Substring(1);
						}
					}
					// The text form is kept on the field only when the connection asks for it; the
					// bytes are always stored.
					bool flag3 = connection.GetIncludeColumnStr();
					if (flag3)
					{
						field.stringValue = text4;
					}
					field.valueBytes = BufferHelper.Id(text4);
					break;
				}
				case 2:
				case 7:
				{
					double num3 = 0.0;
					rc = connection.R(functionName, text, rowHandle, text2, ref num3, ref errorInfo);
					bool flag4 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag4)
					{
						throw connection.BuildNetWeaverException(802, "Get table column value error, table name: " + this.tableName + ", column name: " + text2 + ".", ref errorInfo);
					}
					// Stored as the double's text in the current culture, which is also the
					// culture double.Parse uses when writing back.
					field.valueBytes = BufferHelper.Id(num3.ToString());
					break;
				}
				case 5:
				{
					// A known index reads that nested table through its stored handle. With -1,
					// the handle is looked up by field name with an empty type name; if one
					// exists, its type is described and registered with AddTableType using
					// lineLength, with unicodeLineLength not used. The new index, one below
					// connection.Q(), is passed to row.ReadInt for this column and used to fetch
					// the nested table.
					bool flag5 = row.GetColumnSize(i) == -1;
					if (!flag5)
					{
						DataTable2 table = connection.GetTable(row.GetColumnSize(i));
						table.FetchTableParameter(functionName, text, connection, rowHandle, true, true);
					}
					else
					{
						IntPtr tableHandle = IntPtr.Zero;
						rc = connection.k(functionName, text, "", rowHandle, text2, ref tableHandle, ref errorInfo);
						bool flag6 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
						if (flag6)
						{
							throw connection.BuildNetWeaverException(802, "Get table column value error, table name: " + this.tableName + ", column name: " + text2 + ".", ref errorInfo);
						}
						bool flag7 = tableHandle != IntPtr.Zero;
						if (flag7)
						{
							IntPtr typeHandle = connection.InvokeDescribeType(functionName, text, tableHandle, ref errorInfo);
							bool flag8 = errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || typeHandle == IntPtr.Zero;
							if (flag8)
							{
								throw connection.BuildNetWeaverException(808, "Can't get table type column failed, column name: " + text2 + ".", ref errorInfo);
							}
							uint lineLength = 0U;
							uint unicodeLineLength = 0U;
							rc = connection.k(functionName, text, typeHandle, ref lineLength, ref unicodeLineLength, ref errorInfo);
							bool flag9 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
							if (flag9)
							{
								throw connection.BuildNetWeaverException(802, "Error getting table line length.", ref errorInfo);
							}
							connection.AddTableType(text2, (int)lineLength, typeHandle, true);
							int tableIndex = connection.Q() - 1;
							row.ReadInt(i, tableIndex);
							DataTable2 nestedTable = connection.GetTable(tableIndex);
							nestedTable.SetHandle(tableHandle);
							nestedTable.FetchTableParameter(functionName, this.tableName, connection, rowHandle, true, true);
						}
					}
					break;
				}
				case 8:
				{
					int num4 = 0;
					rc = connection.c(functionName, text, rowHandle, text2, ref num4, ref errorInfo);
					bool flag6 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag6)
					{
						throw connection.BuildNetWeaverException(802, "Get type ptInt table column value error, table name: " + this.tableName + ", column name: " + text2 + ".", ref errorInfo);
					}
					// Integer results are stored as decimal text through BufferHelper.IB rather
					// than as binary.
					field.valueBytes = BufferHelper.IB(string.Concat(num4));
					break;
				}
				case 9:
				{
					short num5 = 0;
					rc = connection.g(functionName, text, rowHandle, text2, ref num5, ref errorInfo);
					bool flag7 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag7)
					{
						throw connection.BuildNetWeaverException(802, "Get type ptInt2 table column value error, table name: " + this.tableName + ", column name: " + text2 + ".", ref errorInfo);
					}
					field.valueBytes = BufferHelper.IB(string.Concat(num5));
					break;
				}
				case 10:
				{
					byte b = 0;
					rc = connection.Q(functionName, text, rowHandle, text2, ref b, ref errorInfo);
					bool flag8 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag8)
					{
						throw connection.BuildNetWeaverException(802, "Get type ptInt1 table column value error, table name: " + this.tableName + ", column name: " + text2 + ".", ref errorInfo);
					}
					field.valueBytes = BufferHelper.IB(string.Concat(b));
					break;
				}
				case 14:
					break;
				case 17:
				{
					bool flag9 = row.GetColumnSize(i) == -1;
					if (!flag9)
					{
						DataTable2 table2 = connection.GetTable(row.GetColumnSize(i));
						table2.FetchTableParameter(functionName, text, connection, rowHandle, true, false);
					}
					else
					{
						IntPtr structureHandle = IntPtr.Zero;
						rc = connection.A(functionName, text, "", rowHandle, text2, ref structureHandle, ref errorInfo);
						bool flag10 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
						if (flag10)
						{
							throw connection.BuildNetWeaverException(802, "Get table column value error, table name: " + this.tableName + ", column name: " + text2 + ".", ref errorInfo);
						}
						bool flag11 = structureHandle != IntPtr.Zero;
						if (flag11)
						{
							IntPtr typeHandle2 = connection.InvokeDescribeType(functionName, text, structureHandle, ref errorInfo);
							bool flag12 = errorInfo.W != RfcNativeBinding.SapResult.RFC_OK || typeHandle2 == IntPtr.Zero;
							if (flag12)
							{
								throw connection.BuildNetWeaverException(808, "Can't get structure type column failed, column name: " + text2 + ".", ref errorInfo);
							}
							uint lineLength2 = 0U;
							uint unicodeLineLength2 = 0U;
							rc = connection.k(functionName, text, typeHandle2, ref lineLength2, ref unicodeLineLength2, ref errorInfo);
							bool flag13 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
							if (flag13)
							{
								throw connection.BuildNetWeaverException(802, "Error getting structure line length.", ref errorInfo);
							}
							connection.AddTableType(text2, (int)lineLength2, typeHandle2, false);
							int tableIndex2 = connection.Q() - 1;
							row.ReadInt(i, tableIndex2);
							DataTable2 nestedStructure = connection.GetTable(tableIndex2);
							nestedStructure.SetHandle(structureHandle);
							nestedStructure.FetchTableParameter(functionName, text, connection, rowHandle, true, false);
						}
					}
					break;
				}
				case 23:
				{
					// Types 23 and 24 use fixed 8- and 16-byte buffers, stored as received.
					byte[] array = new byte[8];
					rc = connection.H(functionName, text, rowHandle, text2, array, ref errorInfo);
					bool flag10 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag10)
					{
						throw connection.BuildNetWeaverException(802, "Get table column value error, table name: " + this.tableName + ", column name: " + text2 + ".", ref errorInfo);
					}
					field.valueBytes = array;
					break;
				}
				case 24:
				{
					byte[] array2 = new byte[16];
					rc = connection.u(functionName, text, rowHandle, text2, array2, ref errorInfo);
					bool flag11 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag11)
					{
						throw connection.BuildNetWeaverException(802, "Get table column value error, table name: " + this.tableName + ", column name: " + text2 + ".", ref errorInfo);
					}
					field.valueBytes = array2;
					break;
				}
				default:
				{
					// Up to field.length bytes are read, and only the num6 bytes reported back are
					// copied into a new array, so a short value is not padded.
					byte[] array3 = new byte[field.length];
					uint num6 = 0U;
					rc = connection.X(functionName, text, rowHandle, text2, array3, (uint)field.length, ref num6, ref errorInfo);
					bool flag12 = rc != RfcNativeBinding.SapResult.RFC_OK || errorInfo.W != RfcNativeBinding.SapResult.RFC_OK;
					if (flag12)
					{
						throw connection.BuildNetWeaverException(802, "Get table column value error, table name: " + this.tableName + ", row name: " + text2 + ".", ref errorInfo);
					}
					field.valueBytes = new byte[(long)((ulong)num6)];
					Array.Copy(array3, 0L, field.valueBytes, 0L, (long)((ulong)num6));
					break;
				}
				}
			}
		}

		public QueryResult GetRow(int rowIndex)
		{
			// The index goes straight to rows, regardless of direct and without CheckRowIndex.
			QueryResult result = (QueryResult)this.rows.L(rowIndex);
			return result;
		}

		public int WriteXmlElement(TextBuffer3 output, RfcConnection connection)
		{
			int result = 0;
			// Wraps the rows in an element named after the table, such as ITEMS, writing the name
			// as it stands.
			output.T('<');
			output.J(this.GetTableName());
			output.T('>');
			this.WriteXml(output, connection);
			output.J("</");
			output.J(this.GetTableName());
			output.T('>');
			return result;
		}

		public int WriteXml(TextBuffer3 output, RfcConnection connection)
		{
			int result = this.WriteXmlRows(output, false, connection);
			return result;
		}

		/// <summary>
		/// With single false every row gets its own item element; with single true only row 0 is
		/// written, with no wrapper.
		/// </summary>
		public int WriteXmlRows(TextBuffer3 output, bool single, RfcConnection connection)
		{
			int result = 0;
			bool flag = !single;
			if (flag)
			{
				for (int i = 0; i < this.rows.h(); i++)
				{
					QueryResult row = (QueryResult)this.rows.L(i);
					output.J("<item>");
					this.WriteXmlRow(output, row, connection);
					output.J("</item>");
				}
			}
			else
			{
				QueryResult row2 = (QueryResult)this.rows.L(0);
				this.WriteXmlRow(output, row2, connection);
			}
			return result;
		}

		/// <summary>
		/// Writes one row's fields as elements. The column default acts as a group: when
		/// group.s(default) is false, an open group element is closed, group takes the new default,
		/// and a non-empty one is opened; the last group closes after the loop. Type 4 fields write
		/// raw bytes, type 5 fields write their text or the nested table they point to, and other
		/// fields go through NormalizeText.
		/// </summary>
		private int WriteXmlRow(TextBuffer3 output, QueryResult row, RfcConnection connection)
		{
			int result = 0;
			TextBuffer3 value = new TextBuffer3();
			TextBuffer3 group = new TextBuffer3();
			for (int i = 0; i < this.GetColumnCount(); i++)
			{
				RfcField field = (RfcField)row.GetRows().L(i);
				bool flag = !group.s(this.GetColumnDefault(i));
				if (flag)
				{
					bool flag2 = group.J() > 0;
					if (flag2)
					{
						output.J("</");
						output.J(group.w());
						output.T('>');
					}
					group.G(this.GetColumnDefault(i));
					bool flag3 = group.J() > 0;
					if (flag3)
					{
						output.T('<');
						output.J(group.w());
						output.T('>');
					}
				}
				bool flag4 = field.GetDataType() == 4;
				if (flag4)
				{
					value.h(field.GetValueBytes(), field.GetValueBytes().Length);
				}
				else
				{
					bool flag5 = field.GetDataType() == 5;
					if (flag5)
					{
						value.G(field.GetValueText());
						// Nested output needs a connection, empty own text and a non-negative
						// index, so a null connection writes only the field text.
						bool flag6 = connection != null && value.J() <= 0 && field.GetIndex() >= 0;
						if (flag6)
						{
							this.WriteNestedTable(value, field.GetIndex(), connection);
						}
					}
					else
					{
						value.G(field.GetValueText());
						DataTable2.NormalizeText(value);
					}
				}
				// A field with an empty name is written as bare content, without tags.
				bool flag7 = field.GetNameLength() > 0;
				if (flag7)
				{
					output.T('<');
					output.J(field.GetName());
					output.T('>');
				}
				output.J(value.w());
				bool flag8 = field.GetNameLength() > 0;
				if (flag8)
				{
					output.J("</");
					output.J(field.GetName());
					output.T('>');
				}
			}
			bool flag9 = group.J() > 0;
			if (flag9)
			{
				output.J("</");
				output.J(group.w());
				output.T('>');
			}
			return result;
		}

		/// <summary>
		/// Negative indexes are ignored; otherwise the nested table writes its rows as item
		/// elements into output.
		/// </summary>
		private void WriteNestedTable(TextBuffer3 output, int tableIndex, RfcConnection connection)
		{
			bool flag = tableIndex < 0;
			if (!flag)
			{
				DataTable2 table = connection.GetTable(tableIndex);
				table.WriteXml(output, connection);
			}
		}

		public int WriteXmlDocument(TextBuffer3 xml)
		{
			int result = 0;
			// Fills this table from XML text: the text goes into a new SoapMessageModel, and
			// WriteXmlPaths then reads rows from it.
			SoapMessageModel model = new SoapMessageModel(null, new object());
			model.B(true);
			model.F(xml.w());
			this.WriteXmlPaths(model);
			return result;
		}

		public int WriteXmlPaths(SoapMessageModel model)
		{
			int result = this.WriteXmlPath(model, false);
			return result;
		}

		public int WriteXmlPath(SoapMessageModel model, bool multiple)
		{
			// Looks for /tableName in the model and returns 0 without change when it is absent.
			// Single mode ensures one row and reads it from /tableName/; multiple mode sizes the
			// table to model.Ra() rows and reads row i from a one-based path, so row 0 of ITEMS
			// comes from /ITEMS/[1]/.
			int num = 0;
			TextBuffer3 path = new TextBuffer3();
			path.G("/");
			path.J(this.GetTableName());
			bool flag = !model.i(path.w());
			int result;
			if (flag)
			{
				result = num;
			}
			else
			{
				model.x(path.w());
				bool flag2 = !multiple;
				if (flag2)
				{
					this.EnsureRowCount(1);
					QueryResult row = (QueryResult)this.rows.L(0);
					path.J("/");
					this.ReadModelRow(path, model, row);
				}
				else
				{
					this.EnsureRowCount(model.Ra());
					int num2 = path.J();
					for (int i = 0; i < this.GetRowCount(); i++)
					{
						QueryResult row2 = (QueryResult)this.rows.L(i);
						// The path is cut back to its base before each row so row paths do not
						// build on each other.
						path.oa(num2);
						path.J("/[");
						path.Y(i + 1);
						path.J("]/");
						this.ReadModelRow(path, model, row2);
					}
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Each column's path is rebuilt from the row base plus an optional group segment and the
		/// field name, such as /ITEMS/[1]/ADDR/CITY for column CITY grouped under ADDR, matching
		/// the nesting WriteXmlRow produces. Columns missing from the model keep the state
		/// ResetAllRows left them in.
		/// </summary>
		private int ReadModelRow(TextBuffer3 path, SoapMessageModel model, QueryResult row)
		{
			int num = 0;
			int num2 = path.J();
			TextBuffer3 value = new TextBuffer3();
			row.ResetAllRows();
			for (int i = 0; i < this.GetColumnCount(); i++)
			{
				RfcField field = (RfcField)row.GetRows().L(i);
				path.oa(num2);
				bool flag = this.GetColumnDefaultLength(i) > 0;
				if (flag)
				{
					path.J(this.GetColumnDefault(i));
					path.T('/');
				}
				path.J(field.GetName());
				bool flag2 = model.i(path.w());
				if (flag2)
				{
					model.x(path.w());
					value.G(model.Rh());
					// Type 1 text loses its minus signs, so "12-34-56" becomes "123456"; type 3
					// loses its colons, so "10:20:30" becomes "102030"; type 5 takes model.Rg() in
					// place of model.Rh().
					bool flag3 = field.GetDataType() == 4;
					if (flag3)
					{
						value.Y();
					}
					else
					{
						bool flag4 = field.GetDataType() == 1;
						if (flag4)
						{
							DataTable2.StripMinusSigns(value);
						}
						else
						{
							bool flag5 = field.GetDataType() == 3;
							if (flag5)
							{
								DataTable2.StripColons(value);
							}
							else
							{
								bool flag6 = field.GetDataType() == 5;
								if (flag6)
								{
									value.G(model.Rg());
								}
							}
						}
					}
					field.SetValueRange(value.h(), 0, value.J());
				}
			}
			return num;
		}

		public int ReadSoapEnvelope(SoapClientCore client, bool keepText)
		{
			// Reads a single row, leaving keepText to decide whether the text form is kept.
			int result = this.ReadSoapBody(client, false, keepText);
			return result;
		}

		public int ReadSoapBody(SoapClientCore client, bool multiple, bool keepText)
		{
			// Same scheme as WriteXmlPath, but rooted at the first child of the SOAP Body, such as
			// /Envelope/Body/[1]/ITEMS, and in multiple mode it takes the row count from
			// GetResponseParamCount.
			int num = 0;
			TextBuffer3 path = new TextBuffer3();
			path.G("/Envelope/Body/[1]/");
			path.J(this.GetTableName());
			bool flag = !client.HasResponsePath(path.w());
			int result;
			if (flag)
			{
				result = num;
			}
			else
			{
				client.SetResponsePath(path.w());
				bool flag2 = !multiple;
				if (flag2)
				{
					this.EnsureRowCount(1);
					QueryResult row = (QueryResult)this.rows.L(0);
					path.J("/");
					this.ReadSoapRow(path, client, row, keepText);
				}
				else
				{
					this.EnsureRowCount(client.GetResponseParamCount());
					int num2 = path.J();
					for (int i = 0; i < this.GetRowCount(); i++)
					{
						QueryResult row2 = (QueryResult)this.rows.L(i);
						path.oa(num2);
						path.J("/[");
						path.Y(i + 1);
						path.J("]/");
						this.ReadSoapRow(path, client, row2, keepText);
					}
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Mirrors ReadModelRow without its type 5 case; with keepText true the cleaned text is
		/// also stored through SetStringValue.
		/// </summary>
		private int ReadSoapRow(TextBuffer3 path, SoapClientCore client, QueryResult row, bool keepText)
		{
			int num = 0;
			int num2 = path.J();
			TextBuffer3 value = new TextBuffer3();
			row.ResetAllRows();
			for (int i = 0; i < this.GetColumnCount(); i++)
			{
				RfcField field = (RfcField)row.GetRows().L(i);
				path.oa(num2);
				bool flag = this.GetColumnDefaultLength(i) > 0;
				if (flag)
				{
					path.J(this.GetColumnDefault(i));
					path.T('/');
				}
				path.J(field.GetName());
				bool flag2 = client.HasResponsePath(path.w());
				if (flag2)
				{
					client.SetResponsePath(path.w());
					value.G(client.GetOutput());
					bool flag3 = field.GetDataType() == 4;
					if (flag3)
					{
						value.Y();
					}
					else
					{
						bool flag4 = field.GetDataType() == 1;
						if (flag4)
						{
							DataTable2.StripMinusSigns(value);
						}
						else
						{
							bool flag5 = field.GetDataType() == 3;
							if (flag5)
							{
								DataTable2.StripColons(value);
							}
						}
					}
					field.SetValueRange(value.h(), 0, value.J());
					bool flag6 = keepText;
					if (flag6)
					{
						field.SetStringValue(value.w());
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Removes every '-' anywhere in the text, so "-5" becomes "5".
		/// </summary>
		public static void StripMinusSigns(TextBuffer3 text)
		{
			TextBuffer3 stripped = new TextBuffer3();
			for (int i = 0; i < text.J(); i++)
			{
				bool flag = text.ol(i) != '-';
				if (flag)
				{
					stripped.T(text.ol(i));
				}
			}
			text.G(stripped.w());
		}

		/// <summary>
		/// Removes every ':' anywhere in the text.
		/// </summary>
		public static void StripColons(TextBuffer3 text)
		{
			TextBuffer3 stripped = new TextBuffer3();
			for (int i = 0; i < text.J(); i++)
			{
				bool flag = text.ol(i) != ':';
				if (flag)
				{
					stripped.T(text.ol(i));
				}
			}
			text.G(stripped.w());
		}

		/// <summary>
		/// Routes the text through a fresh buffer with oB and hands that buffer back to text with
		/// oJ.
		/// </summary>
		public static void NormalizeText(TextBuffer3 text)
		{
			TextBuffer3 normalized = new TextBuffer3();
			normalized.oB(text.w());
			text.oJ(normalized);
		}

		/// <summary>
		/// Target record size for BuildRowData, which fills shorter records with byte 32.
		/// </summary>
		private int rowLength = 0;

		/// <summary>
		/// Copied into new rows and passed to ToBytes32 and ToBytes16.
		/// </summary>
		private int decimalPlaces = 0;

		private bool padded = false;

		private string tableName = "";

		/// <summary>
		/// QueryResult rows used when direct is false; the bind, fetch and XML paths read this
		/// store.
		/// </summary>
		private ObjectList rows = new ObjectList();

		/// <summary>
		/// RowBuffer rows used when direct is true.
		/// </summary>
		private ObjectList pendingRows = new ObjectList();

		private bool direct = false;

		/// <summary>
		/// Used to look up and describe native types when binding or fetching.
		/// </summary>
		private string typeName = "";

		private IntPtr handle = IntPtr.Zero;

		/// <summary>
		/// This list and the five after it run in parallel, one entry per column, filled together
		/// by AddColumnRaw and cleared together by Reset.
		/// </summary>
		private IndexList columnNames = new IndexList();

		private IndexList columnPrecisions = new IndexList();

		private IndexList columnScales = new IndexList();

		private IndexList columnTypeCodes = new IndexList();

		private IndexList columnFlags = new IndexList();

		/// <summary>
		/// Per-column group name used for XML element nesting and for model and SOAP paths.
		/// </summary>
		private IndexList columnDefaults = new IndexList();
	}
}
