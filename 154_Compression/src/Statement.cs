/*
 * Holds the metadata and data for one indexed entry of a Connection2: type codes, sizes, names, a
 * native handle and a growing byte list. Nullable overrides (precision, resolved type, size hint)
 * fall back to values derived from BaseType when unset. ResolveTypeMapping and ConvertColumnType
 * look codes up in registries and write ColumnType, BaseType and Flags as one group. FillBuffer
 * gathers bytes into PendingBytes, while ExecuteRead and BuildResult work out a buffer offset and
 * a length indicator and pass them to ResultBuilder. BuildResult then turns date, time, binary and
 * special structures into other value types.
 */
using System;
using System.Collections.Generic;
namespace Compression {

	internal sealed class Statement : ICloneable {
		public int Mode;
		public string Label;
		public string Prefix;
		public int Scale;
		public string Description;
		public short ColumnType;
		public int? MaxLength;
		private short? precisionOverride;
		public long Offset;
		public short Kind;
		public IntPtr Cursor;
		public short Flags;
		public long Position;
		public string Source;
		public string Target;
		public string Collation;
		public string Format;
		public int? Extent;
		public long Start;
		public IntPtr Stride;
		public short Step;
		private short? resolvedType;
		public short Tag;
		public short BaseType;
		public short Precision;
		public string Unit;
		public short Width;
		public string Note;
		public string Owner;
		public short Count;
		public short Limit;
		public string Alias;
		public short Rank;
		public short? Fallback;
		/// <summary>
		/// ResetFields runs first because it sets index to 0; connection and index are assigned
		/// afterwards so the reset does not overwrite them.
		/// </summary>
		public Statement(Connection2 parent, int rowIndex) {
			ResetFields();
			connection = parent;
			index = rowIndex;
		}
		/// <summary>
		/// Returns 0 when there is no native handle. Otherwise it builds an offset. It starts from
		/// the value NativeApi.h yields for connection.w(), when that is nonzero. If connection.P()
		/// exceeds 1 and length is positive, it adds length times a width: k(), or the pointer size
		/// when k() is 0. For example, k() of 0 in a 64-bit process with length 3 adds 24. It
		/// returns the int that NativeApi.c gives for the handle at that offset.
		/// </summary>
		public int GetBufferSize(int length) {
			if (NativeHandle() == IntPtr.Zero) {
				return 0;
			}
			int size = 0;
			if (connection != null) {
				if (connection.w() != IntPtr.Zero) {
					IntPtr isNullPtr = connection.w();
					ulong _size;
					NativeApi.h(isNullPtr, out _size);
					size += (int)_size;
				}
				if (connection.P() > 1 && length > 0) {
					if (connection.k() == 0) {
						int bytesPerPtr = IntPtr.Size;
						size += length * bytesPerPtr;
					} else {
						size += (length * connection.k());
					}
				}
			}
			int isNull;
			NativeApi.c<int>(NativeHandle(), size, out isNull, 0);
			return isNull;
		}
		public bool IsFailure(int length) {
			int isNull = this.GetBufferSize(length);
			// Only -2 or values of -100 and below count as failure, so -1, and the 0 returned when
			// there is no handle, do not.
			return isNull == -2 || isNull <= -100;
		}
		/// <summary>
		/// An explicitly set override always wins; otherwise BaseType 10 gives 2 and every other
		/// BaseType gives 0.
		/// </summary>
		public short? PrecisionOverride() {
			if (this.precisionOverride != null) {
				return (short?)this.precisionOverride;
			}
			if (BaseType == 10) {
				return (short?)2;
			}
			return (short?)0;
		}
		public void SetPrecisionOverride(short? v) {
			precisionOverride = v;
		}
		/// <summary>
		/// A stored value from SetResolvedType takes precedence; otherwise the code is derived from
		/// BaseType through MapTypeCode.
		/// </summary>
		public short ResolvedType() {
			if (this.resolvedType != null) {
				return (short)this.resolvedType;
			}
			return MapTypeCode((int)BaseType);
		}
		public void SetResolvedType(short v) {
			resolvedType = (short?)v;
		}
		/// <summary>
		/// ResetFields stores 0 through SetSizeHint, so the BaseType table below is only reached
		/// after SetSizeHint(null) clears Extent.
		/// </summary>
		public int? SizeHint() {
			if (Extent != null) {
				return (int?)Extent;
			}
			switch (BaseType) {
			case -28:
			case -27:
			case -26:
			case -25:
			case -18:
			case -17:
			case -16:
			case -15:
			case -6:
			case 4:
			case 5:
				return (int?)((int)10);
			case 7:
			case 8:
				return (int?)((int)2);
			default:
				return (int?)((int)0);
			}
		}
		public void SetSizeHint(int? v) {
			Extent = v;
		}
		public IntPtr NativeHandle() {
			return nativeHandle;
		}
		public void SetNativeHandle(IntPtr v) {
			nativeHandle = v;
		}
		private IntPtr nativeHandle;
		public int Index() {
			return index;
		}
		/// <summary>
		/// The ColumnType2 registry is tried first and the ExtendedType registry only if it returns
		/// null. If neither matches, odbcType stays 0. BaseType and Flags take the looked-up pair
		/// only when the lookup yields 9 or 10; otherwise BaseType mirrors the new ColumnType and
		/// Flags is cleared.
		/// </summary>
		public void ResolveTypeMapping(short v) {
			ColumnType = v;
			int odbcType = 0;
			int adoCode = 0;
			TypeLookup<ColumnType2> adoTypeInfo = TypeRegistry.a((ColumnType2)v);
			if (adoTypeInfo != null) {
				odbcType = adoTypeInfo.i();
				adoCode = adoTypeInfo.N();
			} else {
				TypeLookup<ExtendedType> dmTypeInfo = TypeRegistry.c((ExtendedType)v);
				if (dmTypeInfo != null) {
					odbcType = dmTypeInfo.i();
					adoCode = dmTypeInfo.N();
				}
			}
			if (odbcType == 9 || odbcType == 10) {
				BaseType = (short)odbcType;
				Flags = (short)adoCode;
			} else {
				BaseType = ColumnType;
				Flags = 0;
			}
		}
		public void SetTypes(short core, short dm, short sql) {
			BaseType = core;
			ColumnType = dm;
			Flags = sql;
		}
		/// <summary>
		/// When connection.i() is 2, v is used directly as the lookup code; otherwise it is first
		/// mapped through AttributeMapper.G. Any failed step returns StatusFactory.o before a field
		/// is touched, and null means success. In the mapped branch ColumnType keeps the caller's
		/// v, not the mapped code.
		/// </summary>
		public ErrorStatus ConvertColumnType(short v) {
			short dm;
			short sql;
			short core;
			ColumnInfo4 dmTypeInfo;
			if (connection.i() == 2) {
				short dmCode = v;  //direct provider type
				dmTypeInfo = new ColumnInfo4();
				if (!AttributeMapper.Q(dmCode, ref dmTypeInfo)) {
					return StatusFactory.o;
				}
				dm = dmCode;
				
				if (!dmTypeInfo.Vr().HasValue) {
					core = (short)dmTypeInfo.VT();
					sql = 0;
				} else {
					core = (short)dmTypeInfo.VT();
					sql = (short)dmTypeInfo.Vr().Value;
				}
			} else {
				short adoType = v;  //ado data type
				int dmCode = AttributeMapper.G(BindKind.TINY, BindKind.ElementCount, adoType, 0);
				// A mapped code of 0 means no mapping exists, so the method stops here.
				if (dmCode == 0) {
					return StatusFactory.o;
				}

				dmTypeInfo = new ColumnInfo4();
				if (!AttributeMapper.Q(dmCode, ref dmTypeInfo)) {
					return StatusFactory.o;
				}
				dm = adoType;
				if (!dmTypeInfo.Vr().HasValue) {
					core = adoType;
					sql = 0;
				} else {
					core = (short)dmTypeInfo.VT();
					sql = (short)dmTypeInfo.Vr().Value;
				}
			}
			// The three fields are written together only after every lookup has succeeded, so a
			// failed conversion leaves them consistent.
			ColumnType = dm;
			BaseType = core;
			Flags = sql;
			return null;
		}
		/// <summary>
		/// A length of -1 with a handle replaces PendingBytes with an empty list and calls
		/// NativeApi.Q; -1 without a handle does nothing. A length of -3 or any positive length
		/// appends the bytes NativeApi.y returns, and a null buffer adds nothing. Zero only ensures
		/// the list exists. Other negative values change nothing.
		/// </summary>
		public void FillBuffer(IntPtr hModule, int length) {
			if (length == -1 && NativeHandle() != IntPtr.Zero) { //set this column to null
				PendingBytes = new List<byte>();
				NativeApi.Q(-1, NativeHandle());
			} else if (length == -3 || length > 0) {
				NativeApi.y(hModule, length, out byte[] buffer, 0);
				if (buffer != null) {
					if (PendingBytes == null) {
						PendingBytes = new List<byte>();
					}
					PendingBytes.AddRange(buffer);
				}
			} else if (length == 0) {
				if (PendingBytes == null) {
					PendingBytes = new List<byte>();
				}
			}
		}
		public object Clone() {
			Statement dm = new Statement(connection, index);
			dm.bound = bound;
			dm.index = index;
			// The same List instance is assigned, so bytes appended through either object show up
			// in both until FillBuffer(-1) gives one of them a new list.
			dm.PendingBytes = PendingBytes;
			dm.connection = connection;
			dm.Mode = Mode;
			dm.Label = Label;
			dm.Prefix = Prefix;
			dm.Scale = Scale;
			dm.Description = Description;
			dm.ColumnType = ColumnType;
			dm.MaxLength = MaxLength;
			dm.Cursor = Cursor;
			dm.Flags = Flags;
			dm.precisionOverride = precisionOverride;
			dm.Offset = Offset;
			dm.Kind = Kind;
			dm.nativeHandle = nativeHandle;
			dm.Alias = Alias;
			dm.Position = Position;
			dm.Source = Source;
			dm.Target = Target;
			dm.Collation = Collation;
			dm.Format = Format;
			dm.Rank = Rank;
			dm.Extent = Extent;
			dm.Start = Start;
			dm.Stride = Stride;
			dm.Step = Step;
			dm.resolvedType = resolvedType;
			dm.Tag = Tag;
			dm.Precision = Precision;
			dm.Unit = Unit;
			dm.Width = Width;
			dm.Note = Note;
			dm.BaseType = BaseType;
			dm.Owner = Owner;
			dm.Count = Count;
			dm.Limit = Limit;
			return dm;
		}
		/// <summary>
		/// Only 10 and 2 map to nonzero codes (6 and 10); -8, 1 and every unlisted code give 0.
		/// </summary>
		public static short MapTypeCode(int adoCode) {
			if ((adoCode == -8) || (adoCode == 1)) {
				return 0;
			}
			if (adoCode == 10) {
				return 6; 
			}
			if (adoCode == 2) {
				return 10;
			} 

			return 0;
		}
		private bool bound;
		private int index;
		internal List<byte> PendingBytes;
		private Connection2 connection;
		public ErrorStatus ExecuteRead(int bufDataLength, int ordinal, int pbData, int pcbData, out object value, int bookmarkValue) {
			value = null;
			ErrorStatus retVal = null;
			// -3 stands in as the length indicator when there is no native handle; otherwise it
			// comes from GetBufferSize for this ordinal.
			int pcbData2 = NativeHandle() == IntPtr.Zero ? -3 : this.GetBufferSize(ordinal);
			int bufOffset = pbData;
			// The element width is bufDataLength when nonzero, else the registry size for
			// ColumnType, else Start. For example, pbData 100, ordinal 3 and a registry width of 8
			// give an offset of 124.
			if (bufDataLength == 0) {
				int typeLen = TypeRegistry.P((ColumnType2)(int)ColumnType);

				if (typeLen == 0) {
					typeLen = (int)Start;
				}
				bufOffset += (ordinal * typeLen);
			} else {
				bufOffset += (ordinal * bufDataLength);
			}
			retVal = new ResultBuilder().e((ColumnType2)ColumnType, Cursor, bufOffset, pcbData2, pcbData, out value, bookmarkValue);
			return retVal;

		}
		public ErrorStatus BuildResult(int bufLength, int _pbData, int SQLDataType, out object value, int pcrow) {
			value = null;
			int pbData = _pbData;
			int pcbData2 = 0;
			// As in ExecuteRead, -3 is the length indicator without a handle; otherwise
			// NativeApi.c supplies it for offset pbData.
			if (NativeHandle() == IntPtr.Zero) {
				pcbData2 = -3;
			} else {
				ErrorStatus ret = NativeApi.c<int>(NativeHandle(), pbData, out pcbData2, 0);
			}
			ErrorStatus retVal = new ResultBuilder().e((ColumnType2)ColumnType, Cursor, pbData, pcbData2, SQLDataType, out value, pcrow);
			//special structures are turned into date values or converted values here.
			if (value is PreciseDateTime) {
				PreciseDateTime stamp = (PreciseDateTime)value;
				// The fraction field is divided by 100 with integer division before it is passed
				// to ck, so 123456 becomes 1234.
				value = new DateTimeValue((int)stamp.g, (int)stamp.G, (int)stamp.v, (int)stamp.r, (int)stamp.Y, (int)stamp.X);
				((DateTimeValue)value).ck(stamp.m / 100u);
			} else if (value is DateValue) {
				DateValue date = (DateValue)value;
				value = new DateTimeValue((int)date.G, (int)date.V, (int)date.R);
			} else if (value is TimeValue) {
				TimeValue time = (TimeValue)value;
				// A time value carries no date, so the current local year, month and day are
				// combined with its hour, minute and second.
				value = new DateTimeValue(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, (int)time.y, (int)time.M, (int)time.X);
			} else if (value is BinaryValue) {
				// Binary values are converted using this object's Precision.
				value = ValueConverter2.JX((BinaryValue)value, Precision);
			} else if (value is SpecialValue) {
				value = ValueConverter2.k((SpecialValue)value);
			}
			return retVal;
		}
		public short ValueOrDefault(short? value, short defaultValue) {
			if (value != null) {
				return (short)value;
			}
			return defaultValue;
		}
		/// <summary>
		/// Most defaults are zero or empty strings, but Scale, Rank, Count and Limit start at 1 and
		/// Width at 2. Strings start empty rather than null.
		/// </summary>
		private void ResetFields() {

			bound = false;
			index = 0;
			PendingBytes = null;
			Mode = 0;
			Label = string.Empty;
			Prefix = string.Empty;
			Scale = 1;
			Description = string.Empty;
			ColumnType = 0;
			MaxLength = null;
			Cursor = IntPtr.Zero;
			Flags = 0;
			precisionOverride = null;
			Offset = 0L;
			Kind = 0;
			nativeHandle = IntPtr.Zero;
			Alias = string.Empty;
			Position = 0L;
			Source = string.Empty;
			Target = string.Empty;
			Collation = string.Empty;
			Format = string.Empty;
			Rank = 1;
			SetSizeHint(0);
			Start = 0L;
			Stride = IntPtr.Zero;
			Step = 0;
			resolvedType = null;
			Tag = 0;
			Precision = 0;
			Unit = string.Empty;
			Width = 2;
			Note = string.Empty;
			BaseType = 0;
			Owner = string.Empty;
			Count = 1;
			Limit = 1;
		}
	}
}
