/*
 * TypedValue holds a value with its text, size, scale and a signedness flag, and turns it into
 * text. Strings pass through and date and time values use a pattern chosen from an optional
 * DateFormats. Other formattable values use the given culture, and streams and byte arrays become
 * lowercase hex. With keepSigned off, negative integers are shown as unsigned. TypedValueList is a
 * list of such values that can be resized with null slots and deep-copied item by item.
 */
using System;
using System.Globalization;
namespace DataProvider
{
    internal class TypedValue
    {
        private string text;
        private int size;
        private int scale;
        private object data;
        private int lobLength;
        private bool keepSigned;
        /// <summary>
        /// The shorter constructors chain to the five-argument one with fixed size and scale
        /// defaults and keepSigned true.
        /// </summary>
        public TypedValue(string text, object data) : this(text, 16, 0, data)
        {
        }
        public TypedValue(string text, int size, object data) : this(text, size, 0, data)
        {
        }
        public TypedValue(string text, int size, int scale, object data) : this(text, size, scale, data, true)
        {
        }
        /// <summary>
        /// Null until SetFormats is called; while null, every date or time value is formatted with
        /// DefaultPattern.
        /// </summary>
        private DateFormats formats = null;
        public TypedValue(string text, int size, int scale, object data, bool keepSigned)
        {
            this.text = text;
            this.size = size;
            this.scale = scale;
            this.data = data;
            this.keepSigned = keepSigned;
        }
        /// <summary>
        /// Stores a stream as the value together with its length; keepSigned is always true here.
        /// </summary>
        public TypedValue(string text, int size, int scale, DataStream stream, int lobLength)
        {
            this.text = text;
            this.size = size;
            this.scale = scale;
            data = stream;
            this.lobLength = lobLength;
            keepSigned = true;
        }
        public string GetText()
        {
            string result = text;
            return result;
        }
        public void SetText(string value)
        {
            text = value;
        }
        public int GetSize()
        {
            int result = size;
            return result;
        }
        public void SetSize(int value)
        {
            size = value;
        }
        public int GetScale()
        {
            int result = scale;
            return result;
        }
        public bool GetKeepSigned()
        {
            bool result = keepSigned;
            return result;
        }
        public object GetValue()
        {
            object result = data;
            return result;
        }
        public void SetValue(object value)
        {
            data = value;
        }
        public void SetLob(DataStream stream, int length)
        {
            data = stream;
            lobLength = length;
        }
        public void SetScale(int value)
        {
            scale = value;
        }
        public void SetFormats(DateFormats value)
        {
            formats = value;
        }
        public string ToText()
        {
            // The invariant culture keeps the result from varying with the thread's culture.
            string result = this.FormatText(CultureInfo.InvariantCulture);
            return result;
        }
        public string FormatText(CultureInfo culture)
        {
            // A null value gives null and a string is returned as stored; only other types go
            // through FormatValue.
            if (data == null)
            {
                return null;
            }
            if (data is string)
            {
                return (string)data;
            }
            return FormatValue(data, culture, formats, size, keepSigned);
        }
        public object Clone()
        {
            // The copy is built from text, size, scale, data and keepSigned; data is passed by
            // reference, so a mutable value object is shared between both.
            object result = new TypedValue(text, size, scale, data, keepSigned);
            return result;
        }
        private const string DefaultPattern = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Falls back to DefaultPattern when no formats object is set or the chosen slot is null or
        /// empty. With DefaultFormats, kind 0 uses its dateFormat while kinds 1 and 2 get
        /// DefaultPattern because those slots are null.
        /// </summary>
        private static string ChoosePattern(DateFormats formats, string pattern)
        {
            if (formats == null || StringUtil.IsNullOrEmpty(pattern))
            {
                return DefaultPattern;
            }
            return pattern;
        }
        private static string FormatValue(object value, CultureInfo culture, DateFormats formats, int dataType, bool keepSigned)
        {
            if (value == null)
            {
                return "";
            }
            if (value is DateTimeParser)
            {
                DateTimeParser dateTime = (DateTimeParser)value;
                // A DateTimeParser of kind 0, 1 or 2 picks dateFormat, timeOnlyFormat or
                // dateTimeFormat; any other kind falls through to the checks below.
                int kind = dateTime.GetKind();
                if (kind == 0)
                {
                    return dateTime.Format(ChoosePattern(formats, formats == null ? null : formats.dateFormat));
                }
                if (kind == 1)
                {
                    return dateTime.Format(ChoosePattern(formats, formats == null ? null : formats.timeOnlyFormat));
                }
                if (kind == 2)
                {
                    return dateTime.Format(ChoosePattern(formats, formats == null ? null : formats.dateTimeFormat));
                }
            }
            if (value is DateValue)
            {
                // DateValue is formatted with the date slot.
                return ((DateValue)value).ToFormattedString(ChoosePattern(formats, formats == null ? null : formats.dateFormat));
            }
            if (value is TimeOfDay)
            {
                TimeOfDay.FormatOptions options = TimeOfDay.CreateFormatOptions();
                options.Pattern = ChoosePattern(formats, formats == null ? null : formats.dateTimeFormat);
                return ((TimeOfDay)value).FormatWith(options);
            }
            if (value is DateTime)
            {
                string pattern;
                // For a DateTime the type code passed as size picks the slot, and the pattern is
                // then applied with the given culture.
                if (dataType == 6)
                {
                    pattern = ChoosePattern(formats, formats == null ? null : formats.timestampFormat);
                }
                else if (dataType == 5)
                {
                    pattern = ChoosePattern(formats, formats == null ? null : formats.timeOnlyFormat);
                }
                else if (dataType == 17)
                {
                    pattern = ChoosePattern(formats, formats == null ? null : formats.dateTimeFormat);
                }
                else
                {
                    pattern = DefaultPattern;
                }
                return ((DateTime)value).ToString(pattern, culture);
            }
            // Signed integers are IFormattable too; with keepSigned off they skip this branch so
            // the unsigned conversion further down can apply.
            if (value is IFormattable && (keepSigned || !(value is sbyte || value is short || value is int || value is long)))
            {
                return ((IFormattable)value).ToString(null, culture);
            }
            if (value is DataStream)
            {
                // If reading the stream fails, the exception is swallowed and the value falls
                // through to ToString at the end.
                try
                {
                    return StreamToHex((DataStream)value);
                }
                catch (Exception)
                {
                }
            }
            if (value is byte[])
            {
                return BytesToHex((byte[])value);
            }
            // Negative signed integers are reinterpreted as unsigned of the same width: sbyte -1
            // becomes 255, short -1 becomes 65535, int -1 becomes 4294967295 and long -1 becomes
            // 18446744073709551615. Non-negative values are left alone.
            if (!keepSigned)
            {
                if (value is sbyte && (sbyte)value < 0)
                {
                    value = (sbyte)value & 255;
                }
                else if (value is short && (short)value < 0)
                {
                    value = (short)value & 65535;
                }
                else if (value is int && (int)value < 0)
                {
                    // Masking with a long keeps the result 64-bit, so the unsigned 32-bit value
                    // cannot turn negative again.
                    value = (int)value & 4294967295L;
                }
                else if (value is long && (long)value < 0L)
                {
                    value = (ulong)(long)value;
                }
            }
            return value.ToString();
        }
        /// <summary>
        /// Reads the stream to its end in 1024-byte chunks and writes two lowercase hex digits per
        /// byte, high nibble first; the stream is not closed here.
        /// </summary>
        private static string StreamToHex(DataStream stream)
        {
            SqlBuilder builder = new SqlBuilder();
            byte[] buffer = new byte[1024];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int index = 0; index < read; index++)
                {
                    // Byte 0x3C gives index 3 and then 12, producing "3c".
                    builder.Append(HexDigits[(buffer[index] & 240) >> 4]);
                    builder.Append(HexDigits[buffer[index] & 15]);
                }
            }
            return builder.ToString();
        }
        private static string BytesToHex(byte[] bytes)
        {
            if (bytes == null)
            {
                return "";
            }
            SqlBuilder builder = new SqlBuilder();
            for (int index = 0; index < bytes.Length; index++)
            {
                builder.Append(HexDigits[(bytes[index] & 240) >> 4]);
                builder.Append(HexDigits[bytes[index] & 15]);
            }
            return builder.ToString();
        }
        private static char[] HexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
        public static DateFormats DefaultFormats = new DateFormats(null, "yyyy-MM-dd HH:mm:ss", null, null);
    }
    internal sealed class TypedValueList : ItemList2<TypedValue>
    {
        public TypedValueList()
        {
        }
        public TypedValueList(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Pads with null entries up to size, or removes entries from the end down to size; an
        /// equal count leaves the list untouched.
        /// </summary>
        public void Resize(int size)
        {
            int count = GetCount();
            if (count < size)
            {
                for (int index = count; index < size; index++)
                {
                    Add(null);
                }
            }
            else
            {
                for (int index = count; index > size; index--)
                {
                    // Removing from the last index keeps the earlier items in place.
                    RemoveAt(index - 1);
                }
            }
        }
        /// <summary>
        /// Deep copy at the item level: each entry is cloned, and a null entry added by Resize is
        /// copied as null.
        /// </summary>
        public override object Clone2()
        {
            object result;
            // The current count is passed as capacity for the copy.
            TypedValueList copy = new TypedValueList(GetCount());
            ItemListEnumerator<TypedValue> enumerator = GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    TypedValue item = enumerator.Current;
                    copy.Add(item == null ? null : (TypedValue)item.Clone());
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            result = copy;
            return result;
        }
        public static TypedValueList Default = new TypedValueList();
    }
}
