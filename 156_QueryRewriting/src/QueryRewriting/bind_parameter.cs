/*
 * Turns bound parameter values into text. Date and time patterns come from a FormatOptions
 * instance attached to the parameter. FormatValue returns strings and nulls unchanged and sends
 * any other value to FormatObject. FormatObject tries the value's type in a fixed order: date
 * types, DateTime chosen by size, IFormattable, streams and byte arrays as hex, and finally a
 * ToString that can reinterpret negative integers as unsigned. BindParameterList holds these
 * parameters, can be padded with null entries or trimmed from the end, and its clone copies each
 * entry.
 */
using System;
using System.Globalization;

namespace QueryRewriting {

  /// <summary>
  /// Format patterns used when rendering date and time values as text.
  /// </summary>
  public class FormatOptions {
    public readonly String FractionalFormat;
    public readonly String DateFormat;
    public readonly String TimeFormat;
    public readonly String TimestampFormat;

    public FormatOptions(String fractionalFormat, String dateFormat, String timeFormat, String timestampFormat) {
      FractionalFormat = fractionalFormat;
      DateFormat = dateFormat;
      TimeFormat = timeFormat;
      TimestampFormat = timestampFormat;
    }
  }

  /// <summary>
  /// A named parameter value that can be rendered as text.
  /// </summary>
  public class BindParameter {
    /// <summary>
    /// Used whenever a slot in FormatOptions gives no pattern, and for DateTime values whose size
    /// matches no special case.
    /// </summary>
    private const String DefaultPattern = "yyyy-MM-dd HH:mm:ss";

    private static char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };

    /// <summary>
    /// Only DateFormat is given here; the other three slots are null and fall back through
    /// PickFormat.
    /// </summary>
    public static FormatOptions DefaultFormats = new FormatOptions(null, DefaultPattern, null, null);

    private String _name;
    private int _size;
    private int _scale;
    private Object _value;
    private int _lobLength;
    private Boolean _signed;
    private FormatOptions _formats = null;

    /// <summary>
    /// Defaults to size 16 and scale 0. With a DateTime value, size 16 matches none of the special
    /// sizes, so the default pattern is used.
    /// </summary>
    public BindParameter(String name, Object value) : this(name, 16, 0, value) {
    }

    public BindParameter(String name, int size, Object value) : this(name, size, 0, value) {
    }

    public BindParameter(String name, int size, int scale, Object value) : this(name, size, scale, value, true) {
    }

    public BindParameter(String name, int size, int scale, Object value, Boolean signed) {
      _name = name;
      _size = size;
      _scale = scale;
      _value = value;
      _signed = signed;
    }

    /// <summary>
    /// The only constructor that records a LOB length; it always marks the value as signed.
    /// </summary>
    public BindParameter(String name, int size, int scale, StreamAdapter value, int lobLength) {
      _name = name;
      _size = size;
      _scale = scale;
      _value = value;
      _lobLength = lobLength;
      _signed = true;
    }

    public String GetName() {
      return _name;
    }

    public void SetName(String name) {
      _name = name;
    }

    public int GetSize() {
      return _size;
    }

    public void SetSize(int size) {
      _size = size;
    }

    public int GetScale() {
      return _scale;
    }

    public Object GetValue() {
      return _value;
    }

    public void SetValue(Object value) {
      _value = value;
    }

    public void SetLob(StreamAdapter value, int lobLength) {
      _value = value;
      _lobLength = lobLength;
    }

    public void SetScale(int scale) {
      _scale = scale;
    }

    public void SetFormats(FormatOptions formats) {
      _formats = formats;
    }

    public String FormatInvariant() {
      return FormatValue(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Strings come back unchanged and null stays null, so the empty string that FormatObject gives
    /// for null is never reached from this path.
    /// </summary>
    public String FormatValue(CultureInfo culture) {
      if (_value == null) {
        return null;
      }
      if (_value is String) {
        return (String)_value;
      }
      return FormatObject(_value, culture, _formats, _size, _signed);
    }

    /// <summary>
    /// The copy keeps name, size, scale, value and the signed flag, and shares the same value
    /// object.
    /// </summary>
    public Object Clone() {
      return new BindParameter(_name, _size, _scale, _value, _signed);
    }

    /// <summary>
    /// When CZ reports true for the given pattern, DefaultPattern is used in its place.
    /// </summary>
    private static String PickFormat(String format) {
      return StringUtil2.CZ(format) ? DefaultPattern : format;
    }

    private static String FormatObject(Object value, CultureInfo culture, FormatOptions formats, int size, Boolean signed) {
      if (value == null) {
        return "";
      }

      // The value of ct() picks the pattern: 0 uses DateFormat, 1 TimeFormat and 2
      // TimestampFormat. Any other value falls through to the checks below.
      if (value is DateValue) {
        int kind = ((DateValue)value).ct();
        if (kind == 0) {
          return ((DateValue)value).gu(PickFormat(formats == null ? null : formats.DateFormat));
        }
        if (kind == 1) {
          return ((DateValue)value).gu(PickFormat(formats == null ? null : formats.TimeFormat));
        }
        if (kind == 2) {
          return ((DateValue)value).gu(PickFormat(formats == null ? null : formats.TimestampFormat));
        }
      }

      if (value is FallbackDateParser) {
        return ((FallbackDateParser)value).t(PickFormat(formats == null ? null : formats.TimeFormat));
      }

      if (value is TimeOfDay) {
        TimeOfDay.FormatOptions options = TimeOfDay.CreateFormatOptions();
        options.Pattern = PickFormat(formats == null ? null : formats.TimestampFormat);
        return ((TimeOfDay)value).FormatWith(options);
      }

      // The size picks the pattern: 6 uses FractionalFormat, 5 TimeFormat, 17 TimestampFormat, and
      // any other size the default pattern. For example, size 16 renders as "yyyy-MM-dd HH:mm:ss"
      // in the given culture.
      if (value is DateTime) {
        String pattern;
        if (size == 6) {
          pattern = PickFormat(formats == null ? null : formats.FractionalFormat);
        } else if (size == 5) {
          pattern = PickFormat(formats == null ? null : formats.TimeFormat);
        } else if (size == 17) {
          pattern = PickFormat(formats == null ? null : formats.TimestampFormat);
        } else {
          pattern = DefaultPattern;
        }
        return ((DateTime)value).ToString(pattern, culture);
      }

      // Signed-integer types take this branch only when the parameter is signed. Otherwise they
      // skip ahead so that negative values can be reinterpreted as unsigned further down.
      if (value is IFormattable && (signed || !(value is sbyte || value is short || value is int || value is long))) {
        return ((IFormattable)value).ToString(null, culture);
      }

      // Reading the stream uses it up. If reading throws, the value falls through to the final
      // ToString.
      if (value is StreamAdapter) {
        try {
          return HexOfStream((StreamAdapter)value);
        } catch (Exception) {
          // fall back to the plain text form
        }
      }

      if (value is byte[]) {
        return HexOfBytes((byte[])value);
      }

      // Only negative values change, and each is widened to its unsigned range. For example, sbyte
      // -1 becomes 255 and int -1 becomes the long 4294967295 through the 0xFFFFFFFFL mask. A long
      // of -1 becomes the ulong 18446744073709551615.
      if (!signed) {
        if (value is sbyte && (sbyte)value < 0) {
          value = (sbyte)value & 0xFF;
        } else if (value is short && (short)value < 0) {
          value = (short)value & 0xFFFF;
        } else if (value is int && (int)value < 0) {
          value = (int)value & 0xFFFFFFFFL;
        } else if (value is long && (long)value < 0L) {
          value = (ulong)(long)value;
        }
      }
      return value.ToString();
    }

    /// <summary>
    /// Reads blocks of up to 1024 bytes until ReadBlock returns zero or less. Each byte gives two
    /// lowercase hex digits, high nibble first, so 0xAB becomes "ab".
    /// </summary>
    private static String HexOfStream(StreamAdapter stream) {
      TextBuilder sb = new TextBuilder();
      byte[] buffer = new byte[1024];
      int read;
      while ((read = stream.ReadBlock(buffer, 0, buffer.Length)) > 0) {
        for (int i = 0; i < read; i++) {
          sb.Md(HexDigits[(buffer[i] & 0xF0) >> 4]);
          sb.Md(HexDigits[buffer[i] & 0x0F]);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// A null array gives an empty string; otherwise the bytes are encoded with the same nibble
    /// order as the stream case.
    /// </summary>
    private static String HexOfBytes(byte[] data) {
      if (data == null) {
        return "";
      }
      TextBuilder sb = new TextBuilder();
      for (int i = 0; i < data.Length; i++) {
        sb.Md(HexDigits[(data[i] & 0xF0) >> 4]);
        sb.Md(HexDigits[data[i] & 0x0F]);
      }
      return sb.ToString();
    }
  }

  /// <summary>
  /// A list of bind parameters.
  /// </summary>
  public sealed class BindParameterList : ExpressionList<BindParameter> {
    /// <summary>
    /// A single instance shared by everything that reads this static field.
    /// </summary>
    public static BindParameterList Default = new BindParameterList();

    public BindParameterList() {
    }

    public BindParameterList(int capacity) : base(capacity) {
    }

    /// <summary>
    /// Grows the list with empty entries or shrinks it from the end.
    /// </summary>
    public void Resize(int size) {
      // Example: with count 3, Resize(5) appends two nulls, while Resize(1) removes the entries at
      // index 2 and then 1, always from the end.
      int count = l();
      if (count == size) {
        return;
      }
      if (count < size) {
        for (int i = count; i < size; i++) {
          Add(null);
        }
      } else {
        for (int i = count; i > size; i--) {
          RemoveAt(i - 1);
        }
      }
    }

    public override Object Clone() {
      // Each entry is copied through BindParameter.Clone, so the copy does not share parameter
      // objects with this list, though the values inside them are shared.
      BindParameterList copy = new BindParameterList(l());
      ListEnumerator<BindParameter> items = c();
      try {
        while (items.MoveNext()) {
          // A null entry, such as padding added by Resize, is copied as null.
          copy.Add(items.Current == null ? null : (BindParameter)items.Current.Clone());
        }
      } finally {
        // The enumerator is disposed in the finally block, so it is released even if a Clone call
        // throws.
        if (items != null) {
          ((IDisposable)items).Dispose();
        }
      }
      return copy;
    }
  }
}
