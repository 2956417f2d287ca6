/*
 * Converts arbitrary values into the typed results that formula functions need. Every reader
 * returns its default for null and hands strings to a ValueConverter3 together with a numeric type
 * code. DateTime and TimeSpan become their tick counts, and the rest goes through System.Convert.
 * ConvertTo dispatches on the same codes the readers pass to ReadObject and sends codes it has no
 * reader for through a text round trip. The ValueConverter3 is the one given to the constructor,
 * or ValueConverter3.Default when none was.
 */
using System;
using System.Text;

namespace DataProvider
{
  internal class ValueConverter2 : IValueConverter
  {
    /// <summary>
    /// May be null; GetConverter then reads ValueConverter3.Default on every call rather than
    /// storing it, so a null converter follows whatever Default currently is.
    /// </summary>
    private ValueConverter3 converter;

    public ValueConverter2() : this(null)
    {
    }

    public ValueConverter2(ValueConverter3 converter)
    {
      this.converter = converter;
    }

    public decimal ToDecimal(object value, decimal defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        // Strings go through ReadObject with code 7 and size -1, where the other readers pass size
        // 0. The cast after ReadObject unboxes, so the returned object must be a boxed decimal
        // exactly; the same holds for every reader's cast.
        return (decimal) GetConverter().ReadObject(value.ToString(), 7, -1);
      }
      if (value is DateTimeParser)
      {
        return Convert.ToDecimal(((DateTimeParser) value).s());
      }
      if (value is DateTime)
      {
        // Ticks are 100-nanosecond units, so a one-second TimeSpan reads as 10,000,000.
        return Convert.ToDecimal(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToDecimal(((TimeSpan) value).Ticks);
      }
      return Convert.ToDecimal(value);
    }

    public double ReadDouble(object value, double defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        return (double) GetConverter().ReadObject(value.ToString(), 8, 0);
      }
      if (value is DateTimeParser)
      {
        return ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToDouble(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToDouble(((TimeSpan) value).Ticks);
      }
      return Convert.ToDouble(value);
    }

    public float ToSingle(object value, float defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        // A float keeps about seven significant digits, so tick counts lose precision: 123,456,789
        // becomes 123,456,792.
        return (float) GetConverter().ReadObject(value.ToString(), 15, 0);
      }
      if (value is DateTimeParser)
      {
        return (float) ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToSingle(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToSingle(((TimeSpan) value).Ticks);
      }
      return Convert.ToSingle(value);
    }

    public int ReadInt(object value, int defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        return (int) GetConverter().ReadObject(value.ToString(), 11, 0);
      }
      if (value is DateTimeParser)
      {
        // An explicit cast does not range-check in an unchecked context, while the Convert.ToInt32
        // calls below throw OverflowException once ticks pass int.MaxValue, as a 215-second
        // TimeSpan (2,150,000,000 ticks) does.
        return (int) ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToInt32(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToInt32(((TimeSpan) value).Ticks);
      }
      return Convert.ToInt32(value);
    }

    public long ReadLong(object value, long defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        return (long) GetConverter().ReadObject(value.ToString(), 12, 0);
      }
      if (value is DateTimeParser)
      {
        return ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToInt64(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToInt64(((TimeSpan) value).Ticks);
      }
      return Convert.ToInt64(value);
    }

    public short ToInt16(object value, short defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        return (short) GetConverter().ReadObject((string) value, 10, 0);
      }
      if (value is DateTimeParser)
      {
        return (short) ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToInt16(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToInt16(((TimeSpan) value).Ticks);
      }
      return Convert.ToInt16(value);
    }

    public byte ReadByte(object value, byte defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        return (byte) GetConverter().ReadObject(value.ToString(), 14, 0);
      }
      if (value is DateTimeParser)
      {
        return (byte) ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToByte(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToByte(((TimeSpan) value).Ticks);
      }
      // Convert.ToByte accepts only 0..255 and throws OverflowException beyond; a fractional
      // double is rounded half to even first, so 2.5 gives 2 and 3.5 gives 4.
      return Convert.ToByte(value);
    }

    public byte[] ToBinary(object value, byte[] defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is byte[])
      {
        // A byte[] is returned as the same array, not a copy, so changes through the result reach
        // the caller's array.
        return (byte[]) value;
      }
      if (value is string)
      {
        return (byte[]) GetConverter().ReadObject(value.ToString(), 1, 0);
      }
      if (!(value is byte))
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", new object[] { value.GetType().ToString(), "BINARY" }), new object[0]);
      }
      // A single byte becomes a one-element array; any other type throws.
      return new byte[] { (byte) value };
    }

    public byte[] ToBinaryWithEncoding(object value, Encoding encoding, byte[] defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is byte[])
      {
        return (byte[]) value;
      }
      // Only strings and byte arrays are accepted here; a single byte, which ToBinary takes,
      // throws through ErrorFactory5.d with the value's text.
      if (!(value is string))
      {
        throw ErrorFactory5.d("sql:function", "Unable to cast [{0}] to a binary.", new object[] { value.ToString() });
      }
      if (encoding == null)
      {
        encoding = Encoding.Default;
      }
      return StringUtil.rE((string) value, encoding);
    }

    public bool ReadBool(object value, bool defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        return (bool) GetConverter().ReadObject(value.ToString(), 3, 0);
      }
      if (value is DateTimeParser)
      {
        // A DateTimeParser is true when its s() value is nonzero; Convert.ToBoolean on DateTime or
        // TimeSpan ticks follows the same nonzero rule, so a zero TimeSpan is false.
        return (((DateTimeParser) value).s() != 0L);
      }
      if (value is DateTime)
      {
        return Convert.ToBoolean(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToBoolean(((TimeSpan) value).Ticks);
      }
      return Convert.ToBoolean(value);
    }

    public DateTimeParser ToDate(object value, DateTimeParser defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        return (DateTimeParser) GetConverter().ReadObject((string) value, 6, 0);
      }
      if (value is DateTimeParser)
      {
        return (DateTimeParser) value;
      }
      // A TimeOfDay is placed on 1970-01-01 with its hours, minutes, seconds and milliseconds
      // before ql(0) is applied.
      if (value is TimeOfDay)
      {
        TimeOfDay time = (TimeOfDay) value;
        DateTimeParser dt = new DateTimeParser(1970, 1, 1, time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
        dt.ql(0);
        return dt;
      }
      // Numbers go through ReadLong and become a DateTimeParser built from that long; float and
      // double are rounded by Convert.ToInt64, not truncated. Types outside this list, decimal and
      // the unsigned ones other than byte among them, reach the throw below.
      if ((((value is float) || (value is double)) || (((value is int) || (value is short)) || (value is byte))) || (value is long))
      {
        long ticks = this.ReadLong(value, 0L);
        return new DateTimeParser(ticks);
      }
      if (value is TimeSpan)
      {
        return new DateTimeParser(((TimeSpan) value).Ticks);
      }
      if (!(value is DateTime))
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", new object[] { value.GetType().ToString(), "Date" }), new object[0]);
      }
      return new DateTimeParser((DateTime) value);
    }

    /// <summary>
    /// A DateTimeParser input is rebuilt from p(), l() and d() rather than returned as is. Other
    /// input is parsed by the converter supplied to the constructor, or by the default when none was
    /// supplied.
    /// </summary>
    public DateTimeParser ToDateCopy(object value, DateTimeParser defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is DateTimeParser)
      {
        DateTimeParser dt = (DateTimeParser) value;
        return new DateTimeParser(dt.p(), dt.l(), dt.d());
      }
      // Any other value, DateTime and numbers included, is parsed from its ToString() text, which
      // for DateTime follows the current culture.
      return GetConverter().ParseDateTrimmed(value.ToString());
    }

    /// <summary>
    /// Like ToDate, except that strings use code 0x11 and a DateTimeParser or TimeOfDay comes back
    /// unchanged, which is why the result type is object.
    /// </summary>
    public object ToDateObject(object value, DateTimeParser defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      if (value is string)
      {
        return GetConverter().ReadObject((string) value, 0x11, 0);
      }
      if ((value is DateTimeParser) || (value is TimeOfDay))
      {
        return value;
      }
      if ((((value is float) || (value is double)) || (((value is int) || (value is short)) || (value is byte))) || (value is long))
      {
        long ticks = this.ReadLong(value, 0L);
        return new DateTimeParser(ticks);
      }
      if (value is TimeSpan)
      {
        return new DateTimeParser(((TimeSpan) value).Ticks);
      }
      if (!(value is DateTime))
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", new object[] { value.GetType().ToString(), "Date" }), new object[0]);
      }
      return new DateTimeParser((DateTime) value);
    }

    public Guid ToGuid(object value)
    {
      // A 16-byte array is read with its first three fields big-endian: bytes 00 11 22 33 44 55 66
      // 77 give 0x00112233, 0x4455 and 0x6677, and bytes 8 to 15 are copied as they stand. new
      // Guid(byte[]) reads those fields little-endian instead. Byte arrays of any other length
      // reach the throw.
      if ((value is byte[]) && (((byte[]) value).Length == 0x10))
      {
        byte[] buffer = (byte[]) value;
        int data1 = (((buffer[0] << 0x18) | (buffer[1] << 0x10)) | (buffer[2] << 8)) | buffer[3];
        int data2 = (buffer[4] << 8) | buffer[5];
        int data3 = (buffer[6] << 8) | buffer[7];
        byte[] data4 = new byte[8];
        Array.Copy(buffer, 8, data4, 0, 8);
        return new Guid(data1, (short) data2, (short) data3, data4);
      }
      if (!(value is string))
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", new object[] { value.GetType().ToString(), "Guid" }), new object[0]);
      }
      // The text must be in a form Guid(string) accepts, or it throws FormatException.
      return new Guid((string) value);
    }

    public string ReadString(object value, string defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      // Every non-null value, strings included, is rendered by ToText.
      return GetConverter().ToText(value);
    }

    public object ConvertTo(object value, int type, int size, object defaultValue)
    {
      if (value == null)
      {
        return defaultValue;
      }
      // The codes match those the readers pass to ReadObject, such as 11 for ReadInt and 6 for
      // ToDate. The defaults passed here never apply, because value is known to be non-null.
      switch (type)
      {
        case 2:
          return this.ReadTinyInt(value, (byte) 0);

        case 0x12:
          return this.ReadUInt16(value, (ushort) 0);

        case 0x13:
          return this.ReadUInt32(value, 0u);

        case 20:
          return this.ReadUInt64(value, 0ul);

        case 0x10:
          return this.ReadString(value, null);

        case 3:
          return this.ReadBool(value, false);

        case 8:
          return this.ReadDouble(value, 0.0);

        case 10:
          return this.ToInt16(value, 0);

        case 11:
          return this.ReadInt(value, 0);

        case 12:
          return this.ReadLong(value, 0L);

        case 14:
          return this.ReadByte(value, 0);

        case 15:
          return this.ToSingle(value, 0f);

        case 1:
          return this.ToBinary(value, null);

        case 6:
          return this.ToDate(value, null);

        case 0x11:
          return this.ToDateObject(value, null);
      }
      // Codes without a case, 7 among them, render the value as text and parse it back with the
      // given size.
      ValueConverter3 valueConverter = this.GetConverter();
      string text = valueConverter.ToText(value);
      return valueConverter.ReadObject(text, type, size);
    }

    private ValueConverter3 GetConverter()
    {
      if (this.converter != null)
      {
        return this.converter;
      }
      return ValueConverter3.Default;
    }

    /// <summary>
    /// The object default is unboxed, so it must be a boxed value of exactly the return type, as
    /// ConvertTo's (byte) 0 is; the same holds for the three unsigned readers below.
    /// </summary>
    private byte ReadTinyInt(object value, object defaultValue)
    {
      if (value == null)
      {
        return (byte) defaultValue;
      }
      if (value is string)
      {
        return (byte) GetConverter().ReadObject((string) value, 2, 0);
      }
      if (value is DateTimeParser)
      {
        return (byte) ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToByte(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToByte(((TimeSpan) value).Ticks);
      }
      return Convert.ToByte(value);
    }

    private ushort ReadUInt16(object value, object defaultValue)
    {
      if (value == null)
      {
        return (ushort) defaultValue;
      }
      if (value is string)
      {
        return (ushort) GetConverter().ReadObject((string) value, 0x12, 0);
      }
      if (value is DateTimeParser)
      {
        return (ushort) ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToUInt16(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToUInt16(((TimeSpan) value).Ticks);
      }
      return Convert.ToUInt16(value);
    }

    private uint ReadUInt32(object value, object defaultValue)
    {
      if (value == null)
      {
        return (uint) defaultValue;
      }
      if (value is string)
      {
        return (uint) GetConverter().ReadObject((string) value, 0x13, 0);
      }
      if (value is DateTimeParser)
      {
        return (uint) ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToUInt32(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToUInt32(((TimeSpan) value).Ticks);
      }
      return Convert.ToUInt32(value);
    }

    private ulong ReadUInt64(object value, object defaultValue)
    {
      if (value == null)
      {
        return (ulong) defaultValue;
      }
      if (value is string)
      {
        return (ulong) GetConverter().ReadObject((string) value, 20, 0);
      }
      if (value is DateTimeParser)
      {
        return (ulong) ((DateTimeParser) value).s();
      }
      if (value is DateTime)
      {
        return Convert.ToUInt64(((DateTime) value).Ticks);
      }
      if (value is TimeSpan)
      {
        return Convert.ToUInt64(((TimeSpan) value).Ticks);
      }
      return Convert.ToUInt64(value);
    }
  }
}
