/*
 * Implements a descriptor handle that keeps a few header values plus a lazily created
 * RecordCollection of ParamInfo records. Its public operations follow one pattern: trace the call
 * through the parent connection, clear diagnostics, do the work, then return the code from
 * RecordReturnCode. GetDescField and SetDescField dispatch on a numeric field identifier, either
 * to a header field or to one record fetched with GetRecord. SetDescField and SetDescRec notify an
 * optional IColumnHost observer with the changed record number. CopyDescriptor clones state into
 * another handle, and FreeHandle detaches from the parent connection before releasing the base
 * handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;


namespace DataProviderSettings
{
	internal sealed class DescriptorHandle : OdbcHandle
	{
		/// <summary>
		/// Used for tracing and for ReleaseDescriptor in FreeHandle; CopyFrom overwrites it with
		/// the source's connection.
		/// </summary>
		private DriverConnection parentConnection;
		/// <summary>
		/// Stays null until GetRecord or FindDiagnosticRoot first needs it, so every reader must
		/// allow for null.
		/// </summary>
		private RecordCollection records;
		/// <summary>
		/// Optional; when set, it is told the record number after each SetDescField or SetDescRec
		/// call.
		/// </summary>
		private IColumnHost observer;
		private short maxRows;
		private int arraySize;
		private int rowsProcessed;
		/// <summary>
		/// No descriptor field identifier reaches this value, and CopyFrom does not copy it.
		/// </summary>
		private int fetchDirection;
		private IntPtr dataPointer;
		private IntPtr indicatorPointer;
		private IntPtr rowBindPointer;

		#region Ctor
		public DescriptorHandle(DriverConnection parentConnection)
		{
			this.parentConnection = parentConnection;
			// Puts the header fields at their defaults before any caller can read them.
			this.Initialize();
		}
		#endregion
		#region Internal Members

		#region Header Fields
		/// <summary>
		/// SetMaxRows is the only shown way to change maxRows, because SetDescField accepts
		/// identifier 1099 and then ignores it.
		/// </summary>
		public short GetMaxRows() { 
			return this.maxRows;
		}
		public void SetMaxRows(short value) { 
			this.maxRows = value;
		}
		public int GetArraySize() { 
			return this.arraySize;
		}
		public void SetArraySize(int value) { 
			this.arraySize = value;
		}
		public int GetRowsProcessed() { 
			return this.rowsProcessed;
		}
		public void SetRowsProcessed(int value) { 
			this.rowsProcessed = value;
		}
		public int GetFetchDirection() { 
			return this.fetchDirection;
		}
		public void SetFetchDirection(int value) { 
			this.fetchDirection = value;
		}
		/// <summary>
		/// Zero if no record has yet been requested, because records is created lazily.
		/// </summary>
		public int GetRecordCount() { 
			return this.records == null ? 0 : this.records.GetCount();
		}
		public IntPtr GetDataPointer() { 
			return this.dataPointer;
		}
		public void SetDataPointer(IntPtr value) { 
			this.dataPointer = value;
		}
		public IntPtr GetIndicatorPointer() { 
			return this.indicatorPointer;
		}
		public void SetIndicatorPointer(IntPtr value) { 
			this.indicatorPointer = value;
		}
		public IntPtr GetRowBindPointer() { 
			return this.rowBindPointer;
		}
		public void SetRowBindPointer(IntPtr value) { 
			this.rowBindPointer = value;
		}
		/// <summary>
		/// Creates the record collection on first use in the same way GetRecord does, and returns
		/// that same instance as a plain enumerable.
		/// </summary>
		public IEnumerable FindDiagnosticRoot() {
			if(this.records == null)
			{
				this.records = new RecordCollection(this);
			}
			return this.records;
		}
		#endregion
	

		internal DriverConnection GetParentHandle()
		{
			return this.parentConnection;
		}

		#region CopyDescriptor
		/// <summary>Copies information from this descriptor to another.</summary>
		/// <param name="target">The descriptor that receives the copied information.</param>
		public int CopyDescriptor(DescriptorHandle target)
		{
			// Tracing happens before ClearDiagnostics, so the log records the call even when it
			// adds no diagnostics.
			this.TraceCall(OdbcHandle.LogApiCall, "SQLCopyDesc", "targetDescHandle: {0}", new object[]
			{
				target
			});
			this.ClearDiagnostics();
			// A null target makes this a no-op, yet the method still reports success.
			DescriptorHandle.CopyStateTo(this, target);
			return this.RecordReturnCode((DiagnosticRecord)null);
		}
		#endregion
		#region FreeHandle
		/// <summary>Frees a descriptor handle.</summary>
		public int FreeHandle()
		{
			// The handle type is part of the fixed trace text, not a parameter.
			this.TraceCall(OdbcHandle.LogApiCall, "SQLFreeHandle", "handleType: SQL_HANDLE_DESC(4)", new object[0]);
			this.ClearDiagnostics();
			// The parent connection drops its reference first, and only then is the native handle
			// released; the return code comes from the base release.
			if (this.parentConnection != null)
			{
				this.parentConnection.ReleaseDescriptor(this);
			}
			return base.ReleaseHandle();
		}
		#endregion
		#region GetDescField
		public int GetDescField(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, IntPtr stringLength, int lengthType)
		{
			this.TraceCall(OdbcHandle.LogApiCall, "SQLGetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}, stringLength: {4}", new object[]
			{
				recNumber, 
				fieldIdentifier, 
				value, 
				bufferLength, 
				stringLength
			});
			this.ClearDiagnostics();
			DiagnosticRecord state = null;
			ParameterBinding binding = null;
			// Asks for record recNumber with fillIfNotExists true before the switch, even for
			// header identifiers. This also guarantees that records is non-null when case 1001
			// reads its count.
			ParamInfo record = this.GetRecord((int)recNumber, true);
			// Each case pairs an identifier with an AttributeKind (SmallInt, Integer, Pointer or
			// String), which WriteBinding uses to decide how to write the value into the caller's
			// buffer.
			switch (fieldIdentifier)
			{
			case 1099:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, this.maxRows);
				break;
			case 20:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Integer, this.arraySize);
				break;
			case 21:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Pointer, this.dataPointer);
				break;
			case 24:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Pointer, this.indicatorPointer);
				break;
			case 25:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Integer, this.rowsProcessed);
				break;
			case 1001:
				// The record count is written as a SmallInt and reflects any records the GetRecord
				// call above may have filled in.
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, this.records.GetCount());
				break;
			case 34:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Pointer, this.rowBindPointer);
				break;
			case 11:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Integer, record.AutoUniqueValue);
				break;
			case 22:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.BaseColumnName);
				break;
			case 23:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.BaseTableName);
				break;
			case 12:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Integer, record.CaseSensitive);
				break;
			case 17:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.CatalogName);
				break;
			case 2:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.ConciseType);
				break;
			case 1010:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Pointer, record.DataPtr);
				break;
			case 1007:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.DatetimeIntervalCode);
				break;
			case 26:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.GetDatetimeIntervalPrecision());
				break;
			case 6:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Integer, record.DisplaySize);
				break;
			case 9:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.FixedPrecScale);
				break;
			case 1009:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Pointer, record.GetIndicatorPtr());
				break;
			case 18:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.Label);
				break;
			case 1003:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Integer, record.Length);
				break;
			case 27:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.LiteralPrefix);
				break;
			case 28:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.LiteralSuffix);
				break;
			case 29:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.LocalTypeName);
				break;
			case 1011:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.Name);
				break;
			case 1008:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.Nullable);
				break;
			case 32:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Integer, record.GetNumPrecRadix());
				break;
			case 1013:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Integer, record.OctetLength);
				break;
			case 1004:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.Pointer, record.OctetLengthPtr);
				break;
			case 33:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.ParamType);
				break;
			case 1005:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.GetPrecision());
				break;
			case 35:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.RowVer);
				break;
			case 1006:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.Scale);
				break;
			case 16:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.SchemaName);
				break;
			case 13:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.Searchable);
				break;
			case 15:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.TableName);
				break;
			case 1002:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.DataType);
				break;
			case 14:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.String, record.TypeName);
				break;
			case 1012:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.Unnamed);
				break;
			case 8:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.GetUnsigned());
				break;
			case 10:
				binding = new ParameterBinding(fieldIdentifier, AttributeKind.SmallInt, record.Updatable);
				break;
			// Unknown identifiers produce InvalidAttributeIdentifier, and nothing is written to
			// value or stringLength.
			default:
				state = OdbcErrors.InvalidAttributeIdentifier;
				break;
			}
			bool flag = state != null;
			int result;
			if (flag)
			{
				result = this.RecordReturnCode(state);
			}
			else
			{
				flag = binding != null;
				if (flag)
				{
					// bufferLength is narrowed through short before it reaches WriteBinding, so
					// only its low 16 bits count.
					state = HandleInvoker.WriteBinding(binding, value, (int)((short)bufferLength), stringLength, typeof(int), lengthType);
				}
				result = this.RecordReturnCode(state);
			}
			return result;
		}
		#endregion
		#region GetDescRec
		public int GetDescRec(short recNumber, IntPtr name, short bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable, int lengthType)
		{
			this.TraceCall(OdbcHandle.LogApiCall, "SQLGetDescRec", "recNumber: {0}, name: {1}, bufferLength: {2}, stringLength: {3}, type: {4}, subType: {5}, length: {6}, precision: {7}, scale: {8}, nullable: {9}", new object[]
			{
				recNumber, 
				name, 
				bufferLength, 
				stringLength, 
				type, 
				subType, 
				length, 
				precision, 
				scale, 
				nullable
			});
			this.ClearDiagnostics();
			DiagnosticRecord state = null;
			// As in GetDescField, reading a record asks for it with fillIfNotExists true.
			ParamInfo record = this.GetRecord((int)recNumber, true);
			// Outputs are written in a fixed order: name, type, subtype, octet length, precision,
			// scale, nullable. The first failing write stops the chain and its diagnostic is
			// returned, while outputs already written stay written.
			bool flag = (state = HandleInvoker.WriteString(record.Name, name, (int)bufferLength, stringLength, typeof(int), true, lengthType)) != null;
			int result;
			if (flag)
			{
				result = this.RecordReturnCode(state);
			}
			else
			{
				flag = (state = HandleInvoker.WriteSmallInt(record.DataType, type)) != null;
				if (flag)
				{
					result = this.RecordReturnCode(state);
				}
				else
				{
					flag = (state = HandleInvoker.WriteSmallInt(record.DatetimeIntervalCode, subType)) != null;
					if (flag)
					{
						result = this.RecordReturnCode(state);
					}
					else
					{
						// The octet length goes out through WriteLength rather than WriteSmallInt,
						// unlike the other numeric outputs.
						flag = (state = HandleInvoker.WriteLength(record.OctetLength, length)) != null;
						if (flag)
						{
							result = this.RecordReturnCode(state);
						}
						else
						{
							flag = (state = HandleInvoker.WriteSmallInt(record.GetPrecision(), precision)) != null;
							if (flag)
							{
								result = this.RecordReturnCode(state);
							}
							else
							{
								flag = (state = HandleInvoker.WriteSmallInt(record.Scale, scale)) != null;
								if (flag)
								{
									result = this.RecordReturnCode(state);
								}
								else
								{
									flag = (state = HandleInvoker.WriteSmallInt(record.Nullable, nullable)) != null;
									if (flag)
									{
										result = this.RecordReturnCode(state);
									}
									else
									{
										// Reached only when all seven writes succeed.
										result = this.RecordReturnCode((DiagnosticRecord)null);
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		#endregion
		#region SetDescField
		public int SetDescField(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, int lengthType)
		{
			this.TraceCall(OdbcHandle.LogApiCall, "SQLSetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}", new object[]
			{
				recNumber, 
				fieldIdentifier, 
				value, 
				bufferLength
			});
			this.ClearDiagnostics();
			DiagnosticRecord state = null;
			// Fetching here with fill true keeps records non-null, which case 1001 relies on when
			// it calls SetCount.
			ParamInfo record = this.GetRecord((int)recNumber, true);
			switch (fieldIdentifier)
			{
			// Identifiers with an empty case are accepted and have no effect, yet the call still
			// succeeds.
			case 1099:
				break;
			case 20:
				this.arraySize = HandleInvoker.ToInt32(value);
				break;
			case 21:
				this.dataPointer = value;
				break;
			case 24:
				this.indicatorPointer = value;
				break;
			case 25:
				this.rowsProcessed = HandleInvoker.ToInt32(value);
				break;
			case 1001:
				// Changes the collection's record count, not a field of the current record.
				this.records.SetCount(HandleInvoker.ToInt16(value));
				break;
			case 34:
				this.rowBindPointer = value;
				break;
			case 11:
				break;
			case 12:
				break;
			case 17:
				break;
			case 22:
				break;
			case 23:
				break;
			// The remaining identifiers are split over two nested switches. Any identifier matched
			// by none of them falls through with state null and is reported as success.
			default:
				switch (fieldIdentifier)
				{
				case 2:
					record.SetConciseType(HandleInvoker.ToInt16(value));
					break;
				case 1010:
					record.DataPtr = value;
					break;
				case 1007:
					record.DatetimeIntervalCode = HandleInvoker.ToInt16(value);
					break;
				case 26:
					record.SetDatetimeIntervalPrecision(HandleInvoker.ToInt16(value));
					break;
				case 6:
					break;
				case 9:
					break;
				case 1009:
					record.SetIndicatorPtr(value);
					break;
				case 18:
					break;
				case 27:
					break;
				case 28:
					break;
				case 29:
					break;
				case 1003:
					break;
				case 1011:
					// The name is read from value using bufferLength and lengthType, and the
					// record is then marked as named with Unnamed = 0. A failing read still sets
					// Unnamed and still notifies the observer.
					state = HandleInvoker.ReadString(value, (int)bufferLength, out record.Name, lengthType);
					record.Unnamed = 0;
					break;
				case 1008:
					break;
				case 32:
					record.SetNumPrecRadix(HandleInvoker.ToInt32(value));
					break;
				case 1013:
					record.OctetLength = HandleInvoker.ToInt32(value);
					break;
				case 1004:
					record.OctetLengthPtr = value;
					break;
				case 33:
					record.ParamType = HandleInvoker.ToInt16(value);
					break;
				case 1005:
					record.SetPrecision(HandleInvoker.ToInt16(value));
					break;
				case 35:
					record.RowVer = HandleInvoker.ToInt16(value);
					break;
				case 1006:
					record.Scale = HandleInvoker.ToInt16(value);
					break;
				default:
					switch (fieldIdentifier)
					{
					case 13:
						break;
					case 15:
						break;
					case 16:
						break;
					case 1002:
						record.SetDataType(HandleInvoker.ToInt16(value));
						break;
					case 14:
						break;
					}
					break;
				}
				break;
			}
			// Every identifier except the three pointer fields clears the record's DataPtr. For
			// example, setting scale (1006) after binding a data pointer leaves DataPtr at zero,
			// while setting 1010 keeps the new pointer. Header identifiers such as 20 clear it
			// too, for record recNumber.
			switch (fieldIdentifier)
			{
			case 1004:
			case 1009:
			case 1010:
				break;
			default:
				record.DataPtr = IntPtr.Zero;
				break;
			}
			bool flag = this.observer != null;
			if (flag)
			{
				// The observer hears about the change even when the read for identifier 1011
				// returned a diagnostic.
				this.observer.OnRecordChanged(recNumber);
			}
			return this.RecordReturnCode(state);
		}
		#endregion
		#region SetDescRec
		/// <summary>The SQLSetDescRec function sets the attributes that are associated with a 
		/// specific descriptor record.</summary>
		/// <param name="recNumber">The record number whose fields are set.</param>
		/// <param name="type">The data type of the record.</param>
		/// <param name="subType">Identifies the datetime and interval subcode.</param>
		/// <param name="length">The octet length of the data.</param>
		/// <param name="precision">The precision of the data.</param>
		/// <param name="scale">The scale of the data.</param>
		/// <param name="data">Points to a buffer that SQLSetDescRec should use as the SQL_DESC_DATA_PTR 
		/// field for this record.</param>
		/// <param name="stringLength">Points to a buffer that SQLSetDescRec should use as the 
		/// SQL_DESC_OCTET_LENGTH_PTR field for this record.</param>
		/// <param name="indicator">Points to a buffer that SQLSetDescRec should use as the 
		/// SQL_DESC_INDICATOR_PTR field for this record.</param>
		public int SetDescRec(short recNumber, short type, short subType, long length, short precision, short scale, IntPtr data, IntPtr stringLength, IntPtr indicator, int lengthType)
		{
			this.TraceCall(OdbcHandle.LogApiCall, "SQLSetDescRec", "recNumber: {0}, type: {1}, subType: {2}, length: {3}, precision: {4}, scale: {5}, data: {6}, stringLength: {7}, indicator: {8}", new object[]
			{
				recNumber, 
				type, 
				subType, 
				length, 
				precision, 
				scale, 
				data, 
				stringLength, 
				indicator
			});
			this.ClearDiagnostics();
			// Each of the listed fields is overwritten in one pass. Unlike SetDescField, DataPtr
			// is assigned from data and not cleared afterwards.
			ParamInfo record = this.GetRecord((int)recNumber, true);
			record.DataType = type;
			record.DatetimeIntervalCode = subType;
			// length is a long but is stored as an int.
			record.OctetLength = (int)length;
			record.SetPrecision(precision);
			record.Scale = scale;
			record.DataPtr = data;
			record.OctetLengthPtr = stringLength;
			record.SetIndicatorPtr(indicator);
			bool flag = this.observer != null;
			if (flag)
			{
				this.observer.OnRecordChanged(recNumber);
			}
			// Always reports success, because none of the assignments above produce a diagnostic.
			return this.RecordReturnCode((DiagnosticRecord)null);
		}
		#endregion
		#region ReleaseRecords
		/// <summary>
		/// Releases all records of this descriptor.
		/// </summary>
		public void ReleaseRecords()
		{
			// Does nothing if no record was ever requested. The collection object itself is kept,
			// so later calls reuse it.
			bool flag = this.records != null;
			if (flag)
			{
				this.records.Release();
			}
		}
		#endregion

		#endregion

		#region Public Static Methods
		public static void CopyStateTo(DescriptorHandle source, DescriptorHandle target)
		{
			// Only the target is checked; a null source fails inside CopyFrom when its fields are
			// read.
			bool flag = target != null;
			if (flag)
			{
				target.CopyFrom(source);
			}
		}
		#endregion
		#region Internal Instance Methods

		/// <summary>
		/// The records are cloned, not shared, so later edits to either descriptor do not affect
		/// the other; the pointer fields are copied as raw addresses. fetchDirection is not copied.
		/// A null source.records leaves the target's records null.
		/// </summary>
		public void CopyFrom(DescriptorHandle source)
		{
			// The target also takes over the source's parent connection, so its later tracing and
			// FreeHandle go through that connection.
			this.parentConnection = source.parentConnection;
			this.records = source.records == null ? null : (source.records.Clone() as RecordCollection);
			this.maxRows = source.maxRows;
			this.arraySize = source.arraySize;
			this.rowsProcessed = source.rowsProcessed;
			this.dataPointer = source.dataPointer;
			this.indicatorPointer = source.indicatorPointer;
			this.rowBindPointer = source.rowBindPointer;
		}
		internal void ResetRecord(int value)
		{
			// A descriptor with no record collection has nothing to reset, so the call is ignored.
			bool flag = this.records != null;
			if (flag)
			{
				this.records.ResetRecord(value);
			}
		}
		/// <summary>
		/// Creates the collection lazily. Whether a missing record is created depends on
		/// fillIfNotExists, which RecordCollection interprets.
		/// </summary>
		internal ParamInfo GetRecord(int recordNumber, bool fillIfNotExists)
		{
			bool flag = this.records == null;
			if (flag)
			{
				this.records = new RecordCollection(this);
			}
			return this.records.GetRecord(recordNumber, fillIfNotExists);
		}


		/// <summary>
		/// Holds a single observer, so a later call replaces the earlier one, and passing null
		/// stops notifications.
		/// </summary>
		internal void SetObserver(IColumnHost impl)
		{
			this.observer = impl;
		}

		internal void TraceCall(int type, string method, string format, params object[] context)
		{
			// With no parent connection, tracing is skipped silently.
			bool flag = this.parentConnection != null;
			if (flag)
			{
				this.parentConnection.WriteTrace(this, type, method, format, context);
			}
		}
		private void Initialize()
		{
			// maxRows and arraySize start at 1 and fetchDirection at 1, while the counters and
			// pointers start at zero.
			this.maxRows = 1;
			this.arraySize = 1;
			this.rowsProcessed = 0;
			this.dataPointer = IntPtr.Zero;
			this.indicatorPointer = IntPtr.Zero;
			this.rowBindPointer = IntPtr.Zero;
			this.fetchDirection = 1;
		}
		#endregion

	}

}
