/*
 * Implements an ODBC descriptor handle: header fields (allocation type, array size, bind type and
 * three caller-supplied pointers) live on the handle, and per-record fields live in an
 * OdbcDescRecords list that is created on first use. Each SQL* entry point logs through the owning
 * connection, clears the previous error, reads or writes fields, and reports through Result. The
 * get and set calls fetch a record with GetRecord before doing anything else, so the list exists
 * by the time the field switch runs. Reads wrap a value in an OdbcAttribute and marshal it into
 * caller memory. SQLCopyDesc and CopyFrom clone the record list and copy every header field,
 * including the connection.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Data.Odbc;

namespace TorreDex
{
	internal sealed class OdbcDescHandle
		: OdbcHandle
	{
		/// <summary>
		/// Owning connection, used for logging and told when this handle is freed; when it is null,
		/// Log does nothing.
		/// </summary>
		private OdbcConnHandle conn;
		/// <summary>
		/// Stays null until Records or GetRecord creates it; while it is null, Count reports 0 and
		/// Clear and UnbindRecord do nothing.
		/// </summary>
		private OdbcDescRecords records;

		// Used by SQLGetDescField() as well as internal logic.
		private short allocType;
		/// <summary>
		/// Header values, defaulted by Init; arraySize starts at 1.
		/// </summary>
		private int arraySize;
		private int bindType;
		/// <summary>
		/// Addresses of caller memory, stored and returned exactly as given; this class never reads
		/// or writes through them.
		/// </summary>
		private IntPtr arrayStatusPtr;
		private IntPtr bindOffsetPtr;
		private IntPtr rowsProcessedPtr;

		/// <summary>
		/// Stores the connection, which may be null, and applies the header defaults from Init.
		/// </summary>
		public OdbcDescHandle(OdbcConnHandle conn)
		{
			this.conn = conn;
			Init();
		}

		// ========== attributes ==========
		public short AllocType { get { return allocType; } set { allocType = value; } }
		public int ArraySize { get { return arraySize; } set { arraySize = value; } }
		public int BindType { get { return bindType; } set { bindType = value; } }
		/// <summary>
		/// Reads records without creating them, so it is 0 until GetRecord or Records has created
		/// the record list.
		/// </summary>
		public int Count { get { return records == null ? 0 : records.Count; } } // low-level routines only!
		public IntPtr ArrayStatusPtr { get { return arrayStatusPtr; } set { arrayStatusPtr = value; } }
		public IntPtr BindOffsetPtr { get { return bindOffsetPtr; } set { bindOffsetPtr = value; } }
		public IntPtr RowsProcessedPtr { get { return rowsProcessedPtr; } set { rowsProcessedPtr = value; } }
		/// <summary>
		/// Creates the record list on first access, so callers that enumerate it never receive
		/// null.
		/// </summary>
		public IEnumerable Records
		{
			get
			{
				if (records == null)
					records = new OdbcDescRecords(this);
				return records;
			}
		}
		internal OdbcConnHandle Conn { get { return conn; } }

		// ========== functions ==========
		public int SQLCopyDesc(OdbcDescHandle targetDescHandle)
		{
			// If the target is null, Copy does nothing and the call still reports success through
			// Result(null).
			Log(LOG_LEVEL_FUNCTION, "SQLCopyDesc", "targetDescHandle: {0}", targetDescHandle);
			ClearError();
			Copy(this, targetDescHandle);
			return Result(null);
		}
		public int SQLFreeHandle()
		{
			Log(LOG_LEVEL_FUNCTION, "SQLFreeHandle", "");
			ClearError();
			// The connection is notified before FreeHandle runs so that it stops tracking this
			// descriptor.
			if (conn != null)
				conn.OnDescDeleted(this);
			return FreeHandle();
		}
		/// <summary>
		/// The record for recNumber is requested with createNew true even when the field is a
		/// header field, so a read can add a record.
		/// </summary>
		public int SQLGetDescField(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, IntPtr stringLength, int codepage)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLGetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}, stringLength: {4}", recNumber, fieldIdentifier, value, bufferLength, stringLength);
			ClearError();
			OdbcError err = null;
			OdbcAttribute attr = null;
			OdbcDescRecord record = GetRecord(recNumber, true);
			switch (fieldIdentifier)
			{
				case SQL_DESC_ALLOC_TYPE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, allocType);
					break;
				case SQL_DESC_ARRAY_SIZE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Long, arraySize);
					break;
				case SQL_DESC_ARRAY_STATUS_PTR:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Pointer, arrayStatusPtr);
					break;
				case SQL_DESC_BIND_OFFSET_PTR:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Pointer, bindOffsetPtr);
					break;
				case SQL_DESC_BIND_TYPE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Long, bindType);
					break;
				// records is non-null here because GetRecord above creates the list if it is
				// missing.
				case SQL_DESC_COUNT:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, records.Count);
					break;
				case SQL_DESC_ROWS_PROCESSED_PTR:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Pointer, rowsProcessedPtr);
					break;
				case SQL_DESC_AUTO_UNIQUE_VALUE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Long, record.AutoUniqueValue);
					break;
				case SQL_DESC_BASE_COLUMN_NAME:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.BaseColumnName);
					break;
				case SQL_DESC_BASE_TABLE_NAME:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.BaseTableName);
					break;
				case SQL_DESC_CASE_SENSITIVE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Long, record.CaseSensitive);
					break;
				case SQL_DESC_CATALOG_NAME:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.CatalogName);
					break;
				case SQL_DESC_CONCISE_TYPE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.ConciseType);
					break;
				case SQL_DESC_DATA_PTR:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Pointer, record.DataPtr);
					break;
				case SQL_DESC_DATETIME_INTERVAL_CODE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.DatetimeIntervalCode);
					break;
				case SQL_DESC_DATETIME_INTERVAL_PRECISION:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.DatetimeIntervalPrecision);
					break;
				case SQL_DESC_DISPLAY_SIZE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Long, record.DisplaySize);
					break;
				case SQL_DESC_FIXED_PREC_SCALE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.FixedPrecScale);
					break;
				case SQL_DESC_INDICATOR_PTR:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Pointer, record.IndicatorPtr);
					break;
				case SQL_DESC_LABEL:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.Label);
					break;
				case SQL_DESC_LENGTH:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Long, record.Length);
					break;
				case SQL_DESC_LITERAL_PREFIX:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.LiteralPrefix);
					break;
				case SQL_DESC_LITERAL_SUFFIX:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.LiteralSuffix);
					break;
				case SQL_DESC_LOCAL_TYPE_NAME:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.LocalTypeName);
					break;
				case SQL_DESC_NAME:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.Name);
					break;
				case SQL_DESC_NULLABLE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.Nullable);
					break;
				case SQL_DESC_NUM_PREC_RADIX:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Long, record.NumPrecRadix);
					break;
				case SQL_DESC_OCTET_LENGTH:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Long, record.OctetLength);
					break;
				case SQL_DESC_OCTET_LENGTH_PTR:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Pointer, record.OctetLengthPtr);
					break;
				case SQL_DESC_PARAMETER_TYPE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.ParameterType);
					break;
				case SQL_DESC_PRECISION:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.Precision);
					break;
				case SQL_DESC_ROWVER:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.RowVer);
					break;
				case SQL_DESC_SCALE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.Scale);
					break;
				case SQL_DESC_SCHEMA_NAME:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.SchemaName);
					break;
				case SQL_DESC_SEARCHABLE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.Searchable);
					break;
				case SQL_DESC_TABLE_NAME:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.TableName);
					break;
				case SQL_DESC_TYPE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.Type);
					break;
				case SQL_DESC_TYPE_NAME:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.String, record.TypeName);
					break;
				case SQL_DESC_UNNAMED:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.Unnamed);
					break;
				case SQL_DESC_UNSIGNED:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.Unsigned);
					break;
				case SQL_DESC_UPDATABLE:
					attr = new OdbcAttribute(fieldIdentifier, AttrValType.Short, record.Updatable);
					break;
				// An identifier not listed here sets HY092, and the method returns before anything
				// is written to value.
				default:
					err = OdbcErrors.HY092;
					break;
			}
			if (err != null)
				return Result(err);
			if (attr != null)
				err = OdbcMarshal.WriteMemory(attr, value, (int)(short)bufferLength, stringLength, typeof(int), codepage);
			return Result(err);
		}
		/// <summary>
		/// Returns a record's main fields in one call: name, type, subtype, length, precision,
		/// scale and nullable.
		/// </summary>
		public int SQLGetDescRec(
			short recNumber,
			IntPtr name,
			short bufferLength,
			IntPtr stringLength,
			IntPtr type,
			IntPtr subType,
			IntPtr length,
			IntPtr precision,
			IntPtr scale,
			IntPtr nullable,
			int codepage
		)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLGetDescRec", "recNumber: {0}, name: {1}, bufferLength: {2}, stringLength: {3}, type: {4}, subType: {5}, length: {6}, precision: {7}, scale: {8}, nullable: {9}", recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable);
			ClearError();
			OdbcError err = null;
			// The record is requested with createNew true, so asking for an unused record number
			// may create an empty one.
			OdbcDescRecord record = GetRecord(recNumber, true);
			// Outputs are written in order and the method stops at the first failure, so outputs
			// written earlier stay in caller memory.
			if ((err = OdbcMarshal.WriteMemory(record.Name, name, (int)bufferLength, stringLength, typeof(int), true, codepage)) != null)
				return Result(err);
			if ((err = OdbcMarshal.WriteMemory_short(record.Type, type)) != null)
				return Result(err);
			// The subtype output comes from DatetimeIntervalCode and the length output comes from
			// OctetLength.
			if ((err = OdbcMarshal.WriteMemory_short(record.DatetimeIntervalCode, subType)) != null)
				return Result(err);
			if ((err = OdbcMarshal.WriteMemory_int(record.OctetLength, length)) != null)
				return Result(err);
			if ((err = OdbcMarshal.WriteMemory_short(record.Precision, precision)) != null)
				return Result(err);
			if ((err = OdbcMarshal.WriteMemory_short(record.Scale, scale)) != null)
				return Result(err);
			if ((err = OdbcMarshal.WriteMemory_short(record.Nullable, nullable)) != null)
				return Result(err);
			return Result(null);
		}
		/// <summary>
		/// Header fields are stored on the handle and record fields on the requested record.
		/// Read-only identifiers, SQL_DESC_UNNAMED and identifiers not listed change nothing and
		/// return success.
		/// </summary>
		public int SQLSetDescField(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, int codepage)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLSetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}", recNumber, fieldIdentifier, value, bufferLength);
			ClearError();
			OdbcError err = null;
			OdbcDescRecord record = GetRecord(recNumber, true);
			switch (fieldIdentifier)
			{
				case SQL_DESC_ALLOC_TYPE: // READ-ONLY
					break;
				case SQL_DESC_ARRAY_SIZE:
					// Integer fields are read through the value pointer, while pointer fields
					// store value itself as the address.
					arraySize = OdbcMarshal.PtrToInt32(value);
					break;
				case SQL_DESC_ARRAY_STATUS_PTR:
					arrayStatusPtr = value;
					break;
				case SQL_DESC_BIND_OFFSET_PTR:
					bindOffsetPtr = value;
					break;
				case SQL_DESC_BIND_TYPE:
					bindType = OdbcMarshal.PtrToInt32(value);
					break;
				case SQL_DESC_COUNT:
					// Assigning the count goes through the records' Count setter; records is
					// non-null because of GetRecord above.
					records.Count = OdbcMarshal.PtrToInt16(value);
					break;
				case SQL_DESC_ROWS_PROCESSED_PTR:
					rowsProcessedPtr = value;
					break;
				case SQL_DESC_AUTO_UNIQUE_VALUE: // READ-ONLY
				case SQL_DESC_CASE_SENSITIVE: // READ-ONLY
				case SQL_DESC_CATALOG_NAME: // READ-ONLY
				case SQL_DESC_BASE_COLUMN_NAME: // READ-ONLY
				case SQL_DESC_BASE_TABLE_NAME: // READ-ONLY
					break;
				case SQL_DESC_CONCISE_TYPE:
					// The concise type goes through SetConciseType rather than a plain property
					// assignment.
					record.SetConciseType(OdbcMarshal.PtrToInt16(value));
					break;
				case SQL_DESC_DATA_PTR:
					record.DataPtr = value;
					break;
				case SQL_DESC_DATETIME_INTERVAL_CODE:
					record.DatetimeIntervalCode = OdbcMarshal.PtrToInt16(value);
					break;
				case SQL_DESC_DATETIME_INTERVAL_PRECISION:
					record.DatetimeIntervalPrecision = OdbcMarshal.PtrToInt16(value);
					break;
				case SQL_DESC_DISPLAY_SIZE: // READ-ONLY
				case SQL_DESC_FIXED_PREC_SCALE: // READ-ONLY
					break;
				case SQL_DESC_INDICATOR_PTR:
					record.IndicatorPtr = value;
					break;
				case SQL_DESC_LABEL: // READ-ONLY
				case SQL_DESC_LITERAL_PREFIX: // READ-ONLY
				case SQL_DESC_LITERAL_SUFFIX: // READ-ONLY
				case SQL_DESC_LOCAL_TYPE_NAME: // READ-ONLY
				case SQL_DESC_LENGTH: // READ-ONLY
					break;
				case SQL_DESC_NAME:
					// Unnamed is set to 0 whether or not ReadMemory reports an error.
					err = OdbcMarshal.ReadMemory(value, (int)bufferLength, out record.Name, codepage);
					record.Unnamed = 0;
					break;
				case SQL_DESC_NULLABLE: // READ-ONLY
					break;
				case SQL_DESC_NUM_PREC_RADIX:
					record.NumPrecRadix = OdbcMarshal.PtrToInt32(value);
					break;
				case SQL_DESC_OCTET_LENGTH:
					record.OctetLength = OdbcMarshal.PtrToInt32(value);
					break;
				case SQL_DESC_OCTET_LENGTH_PTR:
					record.OctetLengthPtr = value;
					break;
				case SQL_DESC_PARAMETER_TYPE:
					record.ParameterType = OdbcMarshal.PtrToInt16(value);
					break;
				case SQL_DESC_PRECISION:
					record.Precision = OdbcMarshal.PtrToInt16(value);
					break;
				case SQL_DESC_ROWVER:
					record.RowVer = OdbcMarshal.PtrToInt16(value);
					break;
				case SQL_DESC_SCALE:
					record.Scale = OdbcMarshal.PtrToInt16(value);
					break;
				case SQL_DESC_SCHEMA_NAME: // READ-ONLY
				case SQL_DESC_SEARCHABLE: // READ-ONLY
				case SQL_DESC_TABLE_NAME: // READ-ONLY
					break;
				case SQL_DESC_TYPE:
					record.Type = OdbcMarshal.PtrToInt16(value);
					break;
				case SQL_DESC_TYPE_NAME: // READ-ONLY
				case SQL_DESC_UPDATABLE: // READ-ONLY
				case SQL_DESC_UNSIGNED: // READ-ONLY
					break;
				case SQL_DESC_UNNAMED:
					break;
			}
			// Setting any field other than the three pointer fields, header fields included,
			// clears the record's DataPtr. For example, setting SQL_DESC_ARRAY_SIZE with recNumber
			// 1 zeroes record 1's data pointer.
			switch (fieldIdentifier)
			{
				case SQL_DESC_DATA_PTR:
				case SQL_DESC_INDICATOR_PTR:
				case SQL_DESC_OCTET_LENGTH_PTR:
					break;
				default:
					record.DataPtr = IntPtr.Zero;
					break;
			}
			return Result(err);
		}
		/// <summary>
		/// Overwrites the record's type, subtype, length, precision, scale and the three pointers
		/// in one step, with no validation and no error path; the name is left as it was.
		/// </summary>
		public int SQLSetDescRec(
			short recNumber,
			short type,
			short subType,
			long length,
			short precision,
			short scale,
			IntPtr data,
			IntPtr stringLength,
			IntPtr indicator,
			int codepage
		)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLSetDescRec", "recNumber: {0}, type: {1}, subType: {2}, length: {3}, precision: {4}, scale: {5}, data: {6}, stringLength: {7}, indicator: {8}", recNumber, type, subType, length, precision, scale, data, stringLength, indicator);
			ClearError();
			OdbcDescRecord record = GetRecord(recNumber, true);
			record.Type = type;
			record.DatetimeIntervalCode = subType;
			// length is narrowed to int, so values above int range wrap.
			record.OctetLength = (int)length;
			record.Precision = precision;
			record.Scale = scale;
			record.DataPtr = data;
			record.OctetLengthPtr = stringLength;
			record.IndicatorPtr = indicator;
			return Result(null);
		}

		// ========== methods ==========
		// This function can most efficiiently be used to reset a descriptor to its state immediately after its last
		// allocation.
		public void Clear()
		{
			if (records != null)
				records.Clear();
		}
		/// <summary>
		/// A null dest is ignored; source must be non-null, because CopyFrom reads its fields.
		/// </summary>
		public static void Copy(OdbcDescHandle source, OdbcDescHandle dest)
		{
			if (dest != null)
				dest.CopyFrom(source);
		}
		public void CopyFrom(OdbcDescHandle source)
		{
			// The destination takes the source's connection, so later logging and free
			// notifications go to that connection.
			conn = source.conn;
			// The record list is cloned rather than shared; a null list stays null and is
			// recreated on next use.
			records = source.records == null ? null : source.records.Clone() as OdbcDescRecords;
			allocType = source.allocType;
			arraySize = source.arraySize;
			bindType = source.bindType;
			// Pointer fields are copied as addresses, so both descriptors refer to the same caller
			// memory.
			arrayStatusPtr = source.arrayStatusPtr;
			bindOffsetPtr = source.bindOffsetPtr;
			rowsProcessedPtr = source.rowsProcessedPtr;
		}
		internal void UnbindRecord(int recordNumber)
		{
			if (records != null)
				records.UnbindRecord(recordNumber);
		}
		/// <summary>
		/// Creates the list on demand, then passes createNew through so the list decides whether a
		/// missing record is added.
		/// </summary>
		internal OdbcDescRecord GetRecord(int recordNumber, bool createNew)
		{
			if (records == null)
				records = new OdbcDescRecords(this);
			return records.GetRecord(recordNumber, createNew);
		}
		internal void Log(int verbose, string title, string format, params object[] args)
		{
			if (conn != null)
				conn.Log(this, verbose, title, format, args);
		}

		private void Init()
		{
			// Defaults after allocation: automatic allocation, one row per array, column-wise
			// binding, no caller pointers.
			allocType = SQL_DESC_ALLOC_AUTO;
			arraySize = 1;
			bindType = SQL_BIND_BY_COLUMN;
			arrayStatusPtr = IntPtr.Zero;
			bindOffsetPtr = IntPtr.Zero;
			rowsProcessedPtr = IntPtr.Zero;
		}
	}
}
