/*
 * Holds the metadata for one result column, plus a native handle and a data pointer that are used
 * to read that column's value for a given row. The constructor resets the fields through Clear
 * before it stores the descriptor and statement id. Type information is set by ApplyTypeCode,
 * ResolveColumnType or SetTypeInfo, and the getters fall back to defaults chosen from ColumnType
 * when no override has been set. ExecuteFetch and ConvertValue work out a row's byte offset and
 * length and pass them to WCe().q. ConvertValue then turns date and time results into
 * DateTimeParser values. ReadBuffer appends chunks of bytes to ResultBuffer.
 */
using System;

using System.Collections.Generic;

namespace DataProvider
{
  /// <summary>
  /// This class contains the meta data about a result column.
  /// </summary>
  internal sealed class ColumnDescriptor : ICloneable
  {
    private bool flag;
    private int statementId;
    /// <summary>
    /// Stays null until ReadBuffer or Clone sets it, so a null list and an empty list are two
    /// different states. ReadBuffer creates an empty list when it is given a length of 0.
    /// </summary>
    internal List<byte> ResultBuffer;
    private DescriptorHandle descriptor;
    public int Mode;
    public string Catalog;
    public string SchemaName;
    public int Multiplicity;
    public string Comment;
    public short TypeCode;
    public int? MaxLength;
    public IntPtr BufferPointer;
    public short Scale;
    /// <summary>
    /// Null means GetScaleOverride falls back to a value picked from ColumnType.
    /// </summary>
    private short? scaleOverride;
    public long Offset;
    public short Direction;
    private IntPtr handle;
    public string Name;
    public long Size;
    public string Remarks;
    public string Alias;
    public string Label;
    public string Pattern;
    public short Kind;
    public int? Digits;
    public long ElementSize;
    public IntPtr ValuePointer;
    public short Ordinal;
    /// <summary>
    /// Null means GetTypeOverride falls back to MapDefaultType(ColumnType).
    /// </summary>
    private short? typeOverride;
    public short Position;
    public short Format;
    public string Prefix;
    public short Role;
    public string Suffix;
    public short ColumnType;
    public string Tag;
    public short Nullability;
    public short Category;
    public short? DefaultValue;

    public ColumnDescriptor(DescriptorHandle _descriptor, int _statementId) // Constructor
    {
      // Clear sets statementId to 0, so the two assignments below have to come after it or they
      // would be overwritten.
      Clear(); // Start with clean instance members.

      descriptor = _descriptor;
      statementId = _statementId;
    }

    public int ComputeBufferSize(int row)
    {
      // Without a handle there is nothing to read, so the size is reported as 0.
      if (GetHandle() == IntPtr.Zero)
      {
        return 0;
      }

      int offset = 0;

      if (descriptor != null)
      {
        if (descriptor.H() != IntPtr.Zero)
        {
          ulong bindOffset;
          // Adds the value read through descriptor.H() into the offset as bindOffset.
          HandleOps.o(descriptor.H(), out bindOffset);
          offset += (int)bindOffset;
        }

        // Rows are spaced out only when descriptor.r() is above 1 and the row is past the first. A
        // descriptor.C() of 0 means each row is one pointer wide. Example: row 3 with C 0 in a
        // 64-bit process adds 3 * 8 = 24, while C 12 adds 36.
        if (descriptor.r() > 1 && row > 0)
        {
          if (descriptor.C() == 0)
          {
            int pointerSize;
            pointerSize = IntPtr.Size;
            offset += row * pointerSize;
          }
          else
          {
            offset += row * descriptor.C();
          }
        }
      }

      int value;
      // Reads an int from the handle at the summed offset, and that int is the result.
      HandleOps.x<int>(GetHandle(), offset, out value, 0);
      return value;
    }

    public bool IsTransientError(int row)
    {
      int length = ComputeBufferSize(row);
      // True for -2 and for any value at or below -100, such as -100 or -150. The values -1, -3
      // and anything non-negative give false.
      return (length == -2 || length <= -100);
    }

    public short? GetScaleOverride()
    {
      // Example: with no override, ColumnType 10 gives 2 and ColumnType 9 gives 0.
      if (scaleOverride.HasValue)
      {
        return scaleOverride.Value;
      }
      else if (ColumnType == 10)
      {
        return (short)2;
      }
      else
      {
        return (short)0;
      }
    }

    public void SetScaleOverride(short? o)
    {
      scaleOverride = o;
    }

    public short GetTypeOverride()
    {
      if (typeOverride.HasValue)
      {
        return typeOverride.Value;
      }
      return MapDefaultType(ColumnType); // Default.
    }

    public void SetTypeOverride(short value)
    {
      typeOverride = value;
    }

    public int? GetDigits()
    {
      // Clear stores 0 here, so the ColumnType switch below is reached only after SetDigits(null).
      if (Digits.HasValue)
      {
        return Digits.Value;
      }

      switch (ColumnType)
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
          {
            return 10;
          }
        case 7:
        case 8:
          {
            return 2;
          }
        default:
          {
            return 0;
          }
      }
    }

    public void SetDigits(int? value)
    {
      Digits = value;
    }

    public IntPtr GetHandle()
    {
      return handle;
    }

    public void SetHandle(IntPtr value)
    {
      handle = value;
    }

    public int GetStatementId()
    {
      return statementId;
    }

    public void ApplyTypeCode(short code)
    {
      TypeCode = code;
      int major = 0;
      int minor = 0;

      // The code is looked up as WCf first and as WCG only when that lookup returns null. If both
      // return null, major stays 0.
      TypedParameter<WCf> mapped = WCk.U((WCf)code);
      if (mapped != null)
      {
        major = mapped.GetMajor();
        minor = mapped.GetMinor();
      }
      else
      {
        TypedParameter<WCG> fallback = WCk.r((WCG)code);
        if (fallback != null)
        {
          major = fallback.GetMajor();
          minor = fallback.GetMinor();
        }
      }

      // Example: a lookup that yields major 9 and minor 3 sets ColumnType 9 and Scale 3. A failed
      // lookup leaves major 0, so ColumnType becomes the raw code and Scale 0.
      if (major == 9 || major == 10)
      {
        ColumnType = (short)major;
        Scale = (short)minor;
      }
      else
      {
        ColumnType = TypeCode;
        Scale = 0;
      }
    }

    public void SetTypeInfo(short columnType, short typeCode, short scale)
    {
      ColumnType = columnType;
      TypeCode = typeCode;
      Scale = scale;
    }

    public OdbcErrorInfo ResolveColumnType(short code)
    {
      short typeCode;
      short columnType;
      short scale;
      WSZ info;

      // Only this branch feeds the code to TypeMapper directly. The other branch maps it first.
      if (descriptor.g() == 2)
      {
        info = new WSZ();
        if (!TypeMapper.U((int)code, ref info))
        {
          // On every failure path the fields are left untouched, because TypeCode, ColumnType and
          // Scale are assigned only at the end.
          return ReturnCodes.j;
        }

        typeCode = code;
        if (!info.rP().HasValue)
        {
          columnType = (short)info.rx();
          scale = 0;
        }
        else
        {
          columnType = (short)info.rx();
          scale = (short)info.rP().Value;
        }
      }
      else
      {
        // A mapped result of 0 counts as failure.
        int mapped = TypeMapper.U(WSm.Version3, WSm.Version2, (int)code, 0);
        if (mapped == 0)
        {
          return ReturnCodes.j;
        }

        info = new WSZ();
        if (!TypeMapper.U(mapped, ref info))
        {
          return ReturnCodes.j;
        }

        typeCode = code;
        if (!info.rP().HasValue)
        {
          // Unlike the first branch, a missing rP() here keeps the original code as ColumnType
          // instead of info.rx().
          columnType = code;
          scale = 0;
        }
        else
        {
          columnType = (short)info.rx();
          scale = (short)info.rP().Value;
        }
      }

      TypeCode = typeCode;
      ColumnType = columnType;
      Scale = scale;
      // Null signals success. Failures return ReturnCodes.j.
      return null;
    }

    public void ReadBuffer(IntPtr source, int length)
    {
      byte[] data;

      // A length of -1 with a handle replaces any earlier buffer with a new empty list. Lengths
      // such as -2 or -4 fall through every branch and leave ResultBuffer unchanged.
      if (length == -1 && GetHandle() != IntPtr.Zero)
      {
        ResultBuffer = new List<byte>();
        HandleOps.U(-1, GetHandle());
      }
      else if (length == -3 || length > 0)
      {
        // Covers -3 and positive lengths. Bytes are appended, so successive calls build up one
        // value, and the list is created on first use.
        HandleOps.o(source, length, out data, 0);

        if (data != null)
        {
          if (ResultBuffer == null)
          {
            ResultBuffer = new List<byte>();
          }
          ResultBuffer.AddRange(data);
        }
      }
      else if (length == 0)
      {
        // Allow this and return empty (non-NULL) value
        if (ResultBuffer == null)
        {
          ResultBuffer = new List<byte>();
        }
      }
    }

    public object Clone()
    {
      // The constructor's Clear runs first, then each field is copied over. ResultBuffer is
      // assigned by reference, so the clone and the source share one list.
      ColumnDescriptor clone = new ColumnDescriptor(descriptor, statementId);

      clone.flag = flag;
      clone.statementId = statementId;
      clone.ResultBuffer = ResultBuffer;
      clone.descriptor = descriptor;
      clone.Mode = Mode;
      clone.Catalog = Catalog;
      clone.SchemaName = SchemaName;
      clone.Multiplicity = Multiplicity;
      clone.Comment = Comment;
      clone.TypeCode = TypeCode;
      clone.MaxLength = MaxLength;
      clone.BufferPointer = BufferPointer;
      clone.Scale = Scale;
      clone.scaleOverride = scaleOverride;
      clone.Offset = Offset;
      clone.Direction = Direction;
      clone.handle = handle;
      clone.Name = Name;
      clone.Size = Size;
      clone.Remarks = Remarks;
      clone.Alias = Alias;
      clone.Label = Label;
      clone.Pattern = Pattern;
      clone.Kind = Kind;
      clone.Digits = Digits;
      clone.ElementSize = ElementSize;
      clone.ValuePointer = ValuePointer;
      clone.Ordinal = Ordinal;
      clone.typeOverride = typeOverride;
      clone.Position = Position;
      clone.Format = Format;
      clone.Prefix = Prefix;
      clone.Role = Role;
      clone.Suffix = Suffix;
      clone.ColumnType = ColumnType;
      clone.Tag = Tag;
      clone.Nullability = Nullability;
      clone.Category = Category;

      return clone;
    }

    /// <summary>
    /// Examples: -8 and 1 map to 0, 10 maps to 6, 2 maps to 10, and every other value maps to 0.
    /// </summary>
    public static short MapDefaultType(int Vqh)
    {
      if (Vqh == -8 || Vqh == 1)
      {
        return 0;
      }
      else if (Vqh == 10)
      {
        return 6;
      }
      else if (Vqh == 2 || Vqh == 2)
      {
        return 10;
      }
      else
      {
        return 0; // Unknown/nothing.
      }
    }

    public OdbcErrorInfo ExecuteFetch(int stride, int row, int baseOffset, int targetType, out object value, int bufferLength)
    {
      value = null;

      OdbcErrorInfo result = null;

      // -3 stands in for the length when there is no handle, which is the same value ConvertValue
      // uses in that case.
      int length = GetHandle() == IntPtr.Zero ? -3 : ComputeBufferSize(row);

      int offset = baseOffset;

      // With no stride, each row is as wide as WCk.g reports for TypeCode, or ElementSize when
      // that is 0. Example: baseOffset 4, row 2 and ElementSize 16 give 4 + 32 = 36.
      if (stride == 0)
      {
        int width = WCk.g((WCf)TypeCode);
        if (width == 0)
        {
          width = (int)ElementSize;
        }
        offset += row * width;
      }
      else
      {
        offset += row * stride;
      }

      result = new WCe().q((WCf)TypeCode, BufferPointer, offset, length, targetType, out value, bufferLength);

      return result;
    }

    public OdbcErrorInfo ConvertValue(int row, int offset, int targetType, out object value, int bufferLength)
    {
      value = null;
      int length = 0;
      OdbcErrorInfo result = null;

      if (GetHandle() == IntPtr.Zero)
      {
        length = -3;
      }
      else
      {
        // Unlike ExecuteFetch, the length is read at the given offset itself, with no row
        // arithmetic.
        HandleOps.x<int>(GetHandle(), offset, out length, 0);
      }

      result = new WCe().q((WCf)TypeCode, BufferPointer, offset, length, targetType, out value, bufferLength);

      if (value is WCh)
      {
        WCh stamp = (WCh)value;
        // lnu is divided by 100 before it is passed on, so 1,000,000 becomes 10,000.
        value = new DateTimeParser((int)stamp.q, (int)stamp.P, (int)stamp.t, (int)stamp.U, (int)stamp.r, (int)stamp.C);
        ((DateTimeParser)value).o((long)(stamp.lnu / 100u));
      }
      else if (value is WCn)
      {
        WCn date = (WCn)value;
        value = new DateTimeParser((int)date.J, (int)date.Y, (int)date.K);
      }
      else if (value is WCJ)
      {
        WCJ time = (WCJ)value;
        // A time-only value gets the local date at the moment of conversion.
        DateTime today = DateTime.Now;
        value = new DateTimeParser(today.Year, today.Month, today.Day, (int)time.k, (int)time.L, (int)time.b);
      }
      else if (value is WCI)
      {
        // Format is passed along so that WCr.z can use it.
        value = WCr.z((WCI)value, Format);
      }
      else if (value is WCA)
      {
        value = WCr.C((WCA)value);
      }

      return result;
    }

    public short ValueOrDefault(short? value, short defaultValue)
    {
      if (value.HasValue)
      {
        return value.Value;
      }
      else
      {
        return defaultValue;
      }
    }

    /// <summary>
    /// Strings reset to empty rather than null. Multiplicity, Kind, Nullability and Category start
    /// at 1, Role at 2 and Digits at 0.
    /// </summary>
    private void Clear()
    {
      flag = false;
      statementId = 0;
      ResultBuffer = null;
      Mode = 0;
      Catalog = string.Empty;
      SchemaName = string.Empty;
      Multiplicity = 1;
      Comment = string.Empty;
      TypeCode = 0;
      MaxLength = null;
      BufferPointer = IntPtr.Zero;
      Scale = 0;
      scaleOverride = null;
      Offset = 0;
      Direction = 0;
      handle = IntPtr.Zero;
      Name = string.Empty;
      Size = 0;
      Remarks = string.Empty;
      Alias = string.Empty;
      Label = string.Empty;
      Pattern = string.Empty;
      Kind = 1;
      SetDigits(0);
      ElementSize = 0;
      ValuePointer = IntPtr.Zero;
      Ordinal = 0;
      typeOverride = null;
      Position = 0;
      Format = 0;
      Prefix = string.Empty;
      Role = 2;
      Suffix = string.Empty;
      ColumnType = 0;
      Tag = string.Empty;
      Nullability = 1;
      Category = 1;
    }
  }
}
