/*
 * Holds one result column's metadata, type codes and native pointers, including an int read
 * through bufferAddress. ResolveType, MapType or Assign set typeCode, rawType and subType, and
 * several getters fall back to values derived from typeCode when nothing is stored. CalculateSize
 * finds that int using row offsets from the owning OdbcDescriptor. BuildRequest and ReadValue pass
 * it, with rawType and valuePointer, to RowReader.C, and ReadValue then converts date, time,
 * binary and GUID results. LoadData collects byte chunks into dataBuffer.
 */
using System;
using System.Collections.Generic;



using Microsoft.VisualBasic;
using System.Security.Permissions;

namespace QueryEngine
{
	internal sealed class ColumnDescriptor3 : ICloneable
	{
		private bool isMarked;
		private int position;
		internal List<byte> dataBuffer;
		private OdbcDescriptor descriptor;
		public int precision;
		public string columnName;
		public string tableName;
		public int displaySize;
		public string typeName;
		public short rawType;
		public int? lengthOverride;
		public IntPtr valuePointer;
		public short subType;
		private short? sizeOverride;
		public long rowOffset;
		public short flagsValue;
		private IntPtr bufferAddress;
		public string baseName;
		public long byteCount;
		public string catalog;
		public string schema;
		public string sourceText;
		public string remarks;
		public short fetchMode;
		public int? maxLengthOverride;
		public long byteOffset;
		public IntPtr cursorPointer;
		public short updateMode;
		private short? defaultScale;
		public short flagsMask;
		public short decimalPlaces;
		public string literalPrefix;
		public short nullability;
		public string literalSuffix;
		public short typeCode;
		public string collationName;
		public short sortOrder;
		public short bindMode;
		public short? optionalScale;

		/// <summary>
		/// Initialize runs first because it resets position to 0; the arguments are stored after it
		/// so they survive.
		/// </summary>
		public ColumnDescriptor3(OdbcDescriptor d, int f)
		{
			this.Initialize();
			this.descriptor = d;
			this.position = f;
			
		}

		/// <summary>
		/// Returns 0 when bufferAddress is unset. Otherwise the offset starts at the size read
		/// through the descriptor's ClearRecords() pointer, if that pointer is set. When the array
		/// size is above 1, it adds d rows of stride SelfHandle(), or IntPtr.Size when that is 0;
		/// for example, a 64-bit process with d = 3 adds 24. The int at bufferAddress plus that
		/// offset is returned.
		/// </summary>
		public int CalculateSize(int d)
		{
			int num = 0;
			if (this.BufferAddress() == IntPtr.Zero)
			{
				num = 0;
			}
			else
			{
				int num2 = 0;
				if (this.descriptor != null)
				{
					if (this.descriptor.ClearRecords() != IntPtr.Zero)
					{
						ulong num3;
						NativeMarshal.ReadNativeSize(this.descriptor.ClearRecords(), out num3);
						num2 += (int)num3;
					}
					if (this.descriptor.GetArraySize() > 1 & d > 0)
					{
						if (this.descriptor.SelfHandle() == 0)
						{
							int num4 = IntPtr.Size;
							num2 += d * num4;
						}
						else
						{
							num2 += ((int)d * (int)this.descriptor.SelfHandle());
						}
					}
				}
				int num5;
				NativeMarshal.ReadStructure<int>(this.BufferAddress(), num2, out num5, 0);
				num = num5;
			}
			return num;
		}

		public bool HasError(int d)
		{
			int num = this.CalculateSize(d) ;
			// This is true only for -2 or for values of -100 and below.
			bool result = num == -2 | num <= -100;
			return result;
		}

		
		/// <summary>
		/// Without a stored value, this yields 2 for type code 10 and 0 for every other code.
		/// </summary>
		public short? SizeOverride()
		{
			short? result;
			if (this.sizeOverride != null)
			{
				result = this.sizeOverride;
			}
			else
			{
				if (this.typeCode == 10)
				{
					result = new short?(2);
				}
				else
				{
					result = new short?(0);
				}
			}
			return result;
		}

		public void SizeOverride(short? d)
		{
			this.sizeOverride = d;
		}

		/// <summary>
		/// Falls back to ConvertCode(typeCode) until a value is stored; the setter here cannot
		/// clear it back to null.
		/// </summary>
		public short DefaultScale()
		{
			short result;
			if (this.defaultScale != null)
			{
				result = this.defaultScale.Value;
			}
			else
			{
				result = ColumnDescriptor3.ConvertCode((int)this.typeCode);
			}
			return result;
		}

		public void DefaultScale(short d)
		{
			this.defaultScale = new short?(d);
		}

		/// <summary>
		/// Initialize stores 0 through MaxLength(int?), so the switch below runs only after a
		/// caller passes null. It then returns 10 for the listed codes, 2 for 7 and 8, and 0
		/// otherwise.
		/// </summary>
		public int? MaxLength()
		{
			int? result;
			if (this.maxLengthOverride != null)
			{
				result = this.maxLengthOverride;
			}
			else
			{
				switch (this.typeCode)
				{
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
						result = new int?(10);
						break;
					case 7:
					case 8:
						result = new int?(2);
						break;
					default:
						result = new int?(0);
						break;
				}
			}
			return result;
		}

		public void MaxLength(int? d)
		{
			this.maxLengthOverride = d;
		}

		public IntPtr BufferAddress()
		{
			return this.bufferAddress;
		}

		public void BufferAddress(IntPtr d)
		{
			this.bufferAddress = d;
		}

		public int Position()
		{
			return this.position;
		}

		/// <summary>
		/// Keeps d as rawType, then looks it up first as a NativeType segment and then as a
		/// DataType segment. typeCode takes the segment offset only when that offset is 9 or 10,
		/// with subType taking its length; for example, offset 9 and length 3 give typeCode 9 and
		/// subType 3. Otherwise typeCode copies rawType and subType is 0.
		/// </summary>
		public void ResolveType(short d)
		{

			this.rawType = d;
			int num = 0;
			int c;
			Segment<NativeType> segment = TypeRegistry.n((NativeType)d);
			if (segment != null)
			{
				num = segment.GetOffset();
				c = (int)segment.GetLength();
			}
			else
			{
				Segment<DataType> segment2 = TypeRegistry.O((DataType)d);
				if (segment2 != null)
				{
					num = (int)segment2.GetOffset();
					c = (int)segment2.GetLength();
				}
				else
				{
					c = 0;
				}
			}
			if (num == 9 || num == 10)
			{
				this.typeCode = (short)num;
				this.subType = (short)c;
			}
			else
			{
				this.typeCode = this.rawType;
				this.subType = 0;
			}
		}

		public void Assign(short d, short f, short q)
		{
			this.typeCode = d;
			this.rawType = f;
			this.subType = q;
		}

		/// <summary>
		/// Returns null on success; on failure it returns InconsistentDescriptor and leaves all
		/// three type fields untouched.
		/// </summary>
		public DiagnosticRecord MapType(short d)
		{
			short num = 0;
			short num8;
			short value2;
			// When the descriptor's first index is 2, d is looked up directly in SqlTypeTable, and
			// typeCode comes from the entry found.
			if (this.descriptor.GetFirstIndex() == 2)
			{
				short num2 = d;
				TypeInfo typeInfo = new TypeInfo();
				if (SqlTypeTable.TryFindType(num2, ref typeInfo) == false)
				{
					return ErrorCatalog.InconsistentDescriptor;
				}
				num = num2;
				if (typeInfo.GetOptionalDisplaySize() == null)
				{
					num8 = (short)typeInfo.GetSqlType();
					value2 = 0;
				}
				else
				{
					num8 = (short)typeInfo.GetSqlType();
					value2 = (short)typeInfo.GetOptionalDisplaySize().Value;
				}
			}
			else
			{
				// Otherwise d is first mapped to another code through LookupRank, where 0 means no
				// mapping. rawType still keeps d, and typeCode stays d unless the entry has a
				// display size.
				short num6 = d;
				int num7 = SqlTypeTable.LookupRank((CodeKind)2, (CodeKind)1, (int)num6, 0);
                
				if (num7 == 0)
				{
					return ErrorCatalog.InconsistentDescriptor;
				}
                
				TypeInfo typeInfo2 = new TypeInfo();
				if (SqlTypeTable.TryFindType(num7, ref typeInfo2) == false)
				{
					return ErrorCatalog.InconsistentDescriptor;
				}
				num = num6;
				if (typeInfo2.GetOptionalDisplaySize() == null)
				{
					num8 = num6;
					value2 = 0;
				}
				else
				{
					num8 = (short)typeInfo2.GetSqlType();
					value2 = (short)typeInfo2.GetOptionalDisplaySize().Value;
				}
			}
			this.rawType = num;
			this.typeCode = num8;
			this.subType = value2;
			return null;
		}

		/// <summary>
		/// f selects the action. With -1 and a buffer address, dataBuffer is replaced by an empty
		/// list and -1 is written to that address; -3 or a positive f appends the bytes read from
		/// d; 0 only makes sure a list exists. Other values, and -1 without a buffer address,
		/// change nothing.
		/// </summary>
		public void LoadData(IntPtr d, int f)
		{
			if (f == -1 && this.BufferAddress() != IntPtr.Zero)
			{
				this.dataBuffer = new List<byte>();
				NativeMarshal.WriteInt32(-1, this.BufferAddress());
			}
			else if (f == -3 || f > 0)
			{
				byte[] array = null;
				NativeMarshal.ReadBytes(d, f, out array, 0);
				if (array != null)
				{
					if (this.dataBuffer == null)
					{
						this.dataBuffer = new List<byte>();
					}
					this.dataBuffer.AddRange(array);
				}
			}
			else if (f == 0 && this.dataBuffer == null)
			{
				this.dataBuffer = new List<byte>();
			}
		}

		/// <summary>
		/// Copies every field, but dataBuffer is the same List reference, so LoadData appending on
		/// either object shows in both until one of them replaces its list.
		/// </summary>
		public object Clone()
		{
			ColumnDescriptor3 clone = new ColumnDescriptor3(this.descriptor, this.position);
			clone.isMarked = this.isMarked;
			clone.position = this.position;
			clone.dataBuffer = this.dataBuffer;
			clone.descriptor = this.descriptor;
			clone.precision = this.precision;
			clone.columnName = this.columnName;
			clone.tableName = this.tableName;
			clone.displaySize = this.displaySize;
			clone.typeName = this.typeName;
			clone.rawType = this.rawType;
			clone.lengthOverride = this.lengthOverride;
			clone.valuePointer = this.valuePointer;
			clone.subType = this.subType;
			clone.sizeOverride = this.sizeOverride;
			clone.rowOffset = this.rowOffset;
			clone.flagsValue = this.flagsValue;
			clone.bufferAddress = this.bufferAddress;
			clone.baseName = this.baseName;
			clone.byteCount = this.byteCount;
			clone.catalog = this.catalog;
			clone.schema = this.schema;
			clone.sourceText = this.sourceText;
			clone.remarks = this.remarks;
			clone.fetchMode = this.fetchMode;
			clone.maxLengthOverride = this.maxLengthOverride;
			clone.byteOffset = this.byteOffset;
			clone.cursorPointer = this.cursorPointer;
			clone.updateMode = this.updateMode;
			clone.defaultScale = this.defaultScale;
			clone.flagsMask = this.flagsMask;
			clone.decimalPlaces = this.decimalPlaces;
			clone.literalPrefix = this.literalPrefix;
			clone.nullability = this.nullability;
			clone.literalSuffix = this.literalSuffix;
			clone.typeCode = this.typeCode;
			clone.collationName = this.collationName;
			clone.sortOrder = this.sortOrder;
			clone.bindMode = this.bindMode;
			clone.optionalScale = this.optionalScale;
			return clone;
		}
			
		/// <summary>
		/// Maps 10 to 6 and 2 to 10; every other code, including the three tested first, yields 0.
		/// </summary>
		public static short ConvertCode(int d)
		{
			short result;
			if (d != -8 & d != 1 & d != -12)
			{
				if (d == 10)
				{
					result = 6;
				}
				else
				{
					if (d != 2 & d != 2)
					{
						result = 0;
					}
					else
					{
						result = 10;
					}
				}
			}
			else
			{
				result = 0;
			}
		
			return result;
		}

		/// <summary>
		/// The int passed to RowReader is -3 when no buffer address is set, and CalculateSize(f)
		/// otherwise. The value offset is q plus f rows of stride d. With d = 0 the stride comes
		/// from TypeRegistry.p for rawType, or from byteOffset when that gives 0; for example, q =
		/// 0, f = 2 and stride 8 give offset 16.
		/// </summary>
		public DiagnosticRecord BuildRequest(int d, int f, int q, int r, out object t, int x)
		{
			t = null;

			int num = 0;

			if (this.BufferAddress() == IntPtr.Zero)
			{
				num = -3;
			}
			else
			{

				num = this.CalculateSize(f);

			}
			int i = q;
			if (d == 0)
			{
				int num2 = TypeRegistry.p((NativeType)this.rawType);
				if (num2 == 0)
				{
					num2 = (int)this.byteOffset;
				}
				i = q + f * num2;
			}
			else
			{
				i = q + f * d;
			}
            DiagnosticRecord record = new RowReader().C((NativeType)this.rawType, this.valuePointer, i, num, r,  out t, x);
			return record;
		}

        

        /// <summary>
        /// Unlike BuildRequest, f serves as a plain byte offset both into bufferAddress and into
        /// the value buffer, with no CalculateSize and no stride.
        /// </summary>
        public DiagnosticRecord ReadValue(int d, int f, int q, out object r, int t)
		{
			r = null;
			int num = f;
			int num2;
			if (this.BufferAddress() == IntPtr.Zero)
			{
				num2 = -3;
			}
			else
			{
				NativeMarshal.ReadStructure<int>(this.BufferAddress(), num, out num2, 0);
			}
			DiagnosticRecord record = new RowReader().C((NativeType)this.rawType, this.valuePointer, (int)num, num2, q, out r, t);
			if (r is TimestampValue)
			{
				TimestampValue timestamp = (TimestampValue)r;
				r = new DateTimeValue((int)timestamp.l, (int)timestamp.X, (int)timestamp.P, (int)timestamp.n, (int)timestamp.k, (int)timestamp.O);
				((DateTimeValue)r).Qo(timestamp.Y / 100u);
			}
			else if (r is DateValue)
			{
				DateValue date = (DateValue)r;
				r = new DateTimeValue((int)date.l, (int)date.j, (int)date.t);
			}
			else if (r is TimeValue3)
			{
				// Time-only values are given the current local date from DateTime.Now.
				TimeValue3 time = (TimeValue3)r;
				r = new DateTimeValue(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, (int)time.D, (int)time.O, (int)time.h);
			}
			else if (r is BinaryValue)
			{
				// decimalPlaces is passed on to the binary conversion.
				r = ValueConverter2.t((BinaryValue)r, this.decimalPlaces);
			}
			else if (r is GuidValue)
			{
				r = ValueConverter2.L((GuidValue)r);
			}
			return record;
		}

		public short GetOrDefault(short? d, short f)
		{
			short result;
			if (d != null)
			{
				result = d.Value;
			}
			else
			{
				result = f;
			}
			return result;
		}

		/// <summary>
		/// Only the constructor calls this. It sets displaySize, fetchMode, sortOrder and bindMode
		/// to 1 and nullability to 2, empties the strings and zeroes the pointers, and leaves
		/// optionalScale untouched.
		/// </summary>
		private void Initialize()
		{
			this.isMarked = false;
			this.position = 0;
			this.dataBuffer = null;
			this.precision = 0;
			this.columnName = string.Empty;
			this.tableName = string.Empty;
			this.displaySize = 1;
			this.typeName = string.Empty;
			this.rawType = 0;
			this.lengthOverride = null;
			this.valuePointer = IntPtr.Zero;
			this.subType = 0;
			this.sizeOverride = null;
			this.rowOffset = 0L;
			this.flagsValue = 0;
			this.bufferAddress = IntPtr.Zero;
			this.baseName = string.Empty;
			this.byteCount = 0L;
			this.catalog = string.Empty;
			this.schema = string.Empty;
			this.sourceText = string.Empty;
			this.remarks = string.Empty;
			this.fetchMode = 1;
			this.MaxLength(new int?(0));
			this.byteOffset = 0L;
			this.cursorPointer = IntPtr.Zero;
			this.updateMode = 0;
			this.defaultScale = null;
			this.flagsMask = 0;
			this.decimalPlaces = 0;
			this.literalPrefix = string.Empty;
			this.nullability = 2;
			this.literalSuffix = string.Empty;
			this.typeCode = 0;
			this.collationName = string.Empty;
			this.sortOrder = 1;
			this.bindMode = 1;
		}
	}
}
