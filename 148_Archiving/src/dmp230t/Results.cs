/*
 * Decodes individual result-row fields from raw byte slices into typed values, with one holder
 * class per column kind. Each holder runs the same cycle: ClearBuffer resets it, Write receives
 * one field's bytes, and GetValue(outType) returns the value. A negative length in Write marks the
 * field as failed, and GetValue then returns null until the next ClearBuffer. For its own type
 * codes GetValue returns a native value; for any other code it builds a text form and passes it to
 * TypeMapper.ConvertType along with the ProviderTypeConverter's current object. Toggle methods
 * choose between a fixed binary layout and plain text, and the date holders use
 * StringValue.GetIsDefaultDate to spot all-zero dates.
 */
using System;
using System.Text;

namespace dmp230t
{
    /// <summary>
    /// Holds a text column. The bytes are decoded once in Write, and GetValue either returns that
    /// string or converts it.
    /// </summary>
    sealed internal class StringValue : ColumnValue
    {
        private readonly ProviderTypeConverter m_providerTypeConverter;
        private readonly TypeMapper m_typeMapper;
        private readonly System.Text.Encoding m_encoding;
        private String m_value;
        /// <summary>
        /// Set only by Write when it gets a negative length, and cleared only by ClearBuffer. While
        /// it is set, GetValue returns null whatever outType is.
        /// </summary>
        private bool m_isError;

        public StringValue(System.Text.Encoding encoding, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper)
        {
            this.m_encoding = encoding;
            this.m_providerTypeConverter = providerTypeConverter;
            this.m_typeMapper = typeMapper;
        }

        /// <summary>
        /// Codes 13 and -99 get the decoded string itself. Every other code converts that string
        /// through the type mapper, using the converter's current object as context.
        /// </summary>
        public override object GetValue(int outType)
        {
            if (m_isError)
            {
                return null;
            }

            if (outType == 13 || outType == -99)
            {
                return this.m_value;
            }
            else
            {
                return this.m_typeMapper.ConvertType(this.m_value, outType, this.m_providerTypeConverter.GetCurrent());
            }
        }

        public override void ClearBuffer()
        {
            m_value = null;
            m_isError = false;
        }

        /// <summary>
        /// Decoding happens here rather than in GetValue, so the caller may reuse or overwrite the
        /// byte buffer after this returns. A zero length gives an empty string, not an error.
        /// </summary>
        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                m_value = m_encoding.GetString(bytes, offset, length);
            }
            else
            {
                m_isError = true;
            }
        }

        /// <summary>
        /// Returns true when strDate is the all-zero form for the given type id. Ids 7, 12, 17 and
        /// 18 are compared in full against the zero date-time text. Ids 13, 10, 11 and 19 use a
        /// shorter zero pattern. For any other id the only default is a null string.
        /// </summary>
        public static bool GetIsDefaultDate(string strDate, int dataTypeId)
        {
            string empty = null;
            switch (dataTypeId)
            {
                case 13:
                    empty = "0000";
                    break;

                case 10:
                    empty = "0000-00-00";
                    break;

                case 11:
                case 19:
                    empty = "00:00:00";
                    break;

                case 7:
                case 12:
                case 17:
                case 18:
                    return ValueHelper.StringEquals(strDate, "0000-00-00 00:00:00", false);
            }
            // A null string counts as default for every id that reaches this line. A non-null
            // string matches only when the id chose a pattern above. For example, "0000" with id
            // 13 gives true, but "0000" with id 5 gives false.
            return strDate == null || (empty != null && StringHelper.AreEqual(strDate, empty));
        }
    }
    /// <summary>
    /// Holds a signed 8-bit column. It is read either as one raw byte (unsigned mode) or by parsing
    /// digit text through its NumberParser.
    /// </summary>
    sealed internal class TinyIntValue : ColumnValue, INumberParser
    {
        private readonly TypeMapper m_typeMapper;
        private readonly ProviderTypeConverter m_providerTypeConverter;
        private readonly NumberParser m_ParserHelper;
        /// <summary>
        /// Built up digit by digit by ParseChars. It must start from zero, which ClearBuffer
        /// provides.
        /// </summary>
        private sbyte m_value;
        private bool m_isError;
        /// <summary>
        /// Chooses the decoding path in Write: raw byte when true, digit text when false. It stays
        /// as set by ToggleUnsigned across ClearBuffer calls.
        /// </summary>
        private bool m_isUnsigned;

        public TinyIntValue(string value, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper)
        {
            m_ParserHelper = new NumberParser(value, this);
            m_providerTypeConverter = providerTypeConverter;
            m_typeMapper = typeMapper;
        }

        public override object GetValue(int outType)
        {
            if (m_isError)
            {
                return null;
            }

            // Codes 2, 13 and -99 return the boxed sbyte. Any other code turns the number into
            // decimal text and converts it, so -5 reaches ConvertType as "-5".
            switch (outType)
            {
                case 2:
                case 13:
                case -99:
                    return m_value;
            }
            string strValue = ValueHelper.IntToString(m_value);
            return m_typeMapper.ConvertType(strValue, outType, m_providerTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_value = 0;
            m_isError = false;
        }

        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                if (m_isUnsigned)
                {
                    // Only lengths 0 and 1 are handled. Zero marks an error, and any other length
                    // leaves m_value as it was.
                    switch (length)
                    {
                        case 0:
                            m_isError = true;
                            break;
                        case 1:
                            // The byte is cast to sbyte without a range check, so 200 becomes -56.
                            m_value = (sbyte)ByteReader.ReadByte(bytes, offset);
                            break;
                    }
                }
                else
                {
                    // The text path hands the slice to the NumberParser that was built with this
                    // object as its INumberParser.
                    m_ParserHelper.Write(bytes, offset, length);
                }
            }
            else
            {
                m_isError = true;
            }
        }

        public void ToggleUnsigned(bool IsUnsigned)
        {
            m_isUnsigned = IsUnsigned;
        }

        /// <summary>
        /// Reads an optional leading sign and then decimal digits, adding to the existing m_value.
        /// It therefore relies on ClearBuffer having zeroed the field first. The sign is applied at
        /// the end, so "-42" goes 4, then 42, then -42.
        /// </summary>
        public void ParseChars(char[] chars, int index, int length)
        {
            sbyte num = 1;
            for (int i = 0; i < length; i++)
            {
                char c = chars[index + i];
                if (i == 0)
                {
                    if (c == '-')
                    {
                        num = -1;
                        continue;
                    }
                    if (c == '+')
                    {
                        continue;
                    }
                }
                // Subtracting 48 turns an ASCII digit into its value: '7' minus 48 gives 7. The
                // cast wraps any result outside the sbyte range instead of throwing.
                m_value = (sbyte)(m_value * 10 + (c - 48));
            }
            m_value = (sbyte)(m_value * num);
        }
    }
    /// <summary>
    /// Holds a 32-bit integer column. It uses the same two paths as the other integer holders: a
    /// fixed-width binary read in unsigned mode, or text digits through NumberParser.
    /// </summary>
    sealed internal class IntValue : ColumnValue, INumberParser
    {
        private readonly TypeMapper m_TypeMapper;
        private readonly ProviderTypeConverter m_ProviderTypeConverter;
        private readonly NumberParser m_ParserHelper;
        private int m_Int;
        private bool m_GetError;
        private bool m_IsUnsigned;
        /// <summary>
        /// Set from the IsMySQL constructor argument. It is not read anywhere in this class.
        /// </summary>
        private bool m_IsUnsignedZeroFill;

        public IntValue(string bitValue, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper, bool IsMySQL)
        {
            m_ParserHelper = new NumberParser(bitValue, this);
            m_ProviderTypeConverter = providerTypeConverter;
            m_TypeMapper = typeMapper;
            m_IsUnsignedZeroFill = IsMySQL;
        }

        /// <summary>
        /// Codes 11, 13 and -99 return the boxed int. Other codes convert its decimal text through
        /// the type mapper.
        /// </summary>
        public override object GetValue(int outType)
        {
            if (m_GetError)
            {
                return null;
            }

            switch (outType)
            {
                case 11:
                case 13:
                case -99:
                    return m_Int;
            }
            string strValue = ValueHelper.IntToString(m_Int);
            return m_TypeMapper.ConvertType(strValue, outType, m_ProviderTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_Int = 0;
            m_GetError = false;
        }

        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                if (m_IsUnsigned)
                {
                    // Widths 1, 2 and 4 are read from the slice start. Zero flags an error, and
                    // any other width leaves m_Int unchanged.
                    switch (length)
                    {
                        case 0:
                            m_GetError = true;
                            break;
                        case 1:
                            m_Int = ByteReader.ReadByte(bytes, offset);
                            break;
                        case 2:
                            m_Int = ByteReader.ReadUInt16(bytes, offset);
                            break;
                        case 4:
                            // The four bytes are read as a signed Int32, so a stored value above
                            // int.MaxValue comes out negative.
                            m_Int = ByteReader.ReadInt32(bytes, offset);
                            break;
                    }
                }
                else
                {
                    m_ParserHelper.Write(bytes, offset, length);
                }
            }
            else
            {
                m_GetError = true;
            }
        }

        /// <summary>
        /// Must be called before Write, because Write chooses between the binary and text paths
        /// from this flag.
        /// </summary>
        public void ToggleUnsigned(bool IsUnsigned)
        {
            m_IsUnsigned = IsUnsigned;
        }

        /// <summary>
        /// Accumulates digits into m_Int after an optional '+' or '-' in the first position, so it
        /// expects ClearBuffer to have set m_Int to zero. For example, "+17" skips the '+', then
        /// gives 1 and then 17.
        /// </summary>
        public void ParseChars(char[] chars, int index, int length)
        {
            int sign = 1;

            for (int i = 0; i < length; i++)
            {
                char c = chars[index + i];

                if (i == 0)
                {
                    if (c == '-')
                    {
                        sign = -1;
                        continue;
                    }
                    if (c == '+')
                    {
                        continue;
                    }
                }
                // The arithmetic is unchecked, so values past int range wrap around instead of
                // throwing.
                m_Int = m_Int * 10 + (c - 48);
            }

            m_Int *= sign;
        }
    }
    /// <summary>
    /// Holds a 16-bit integer column, decoded from one or two raw bytes in unsigned mode or from
    /// digit text otherwise.
    /// </summary>
    sealed internal class SmallIntValue : ColumnValue, INumberParser
    {
        private readonly TypeMapper m_typeMapper;
        private readonly ProviderTypeConverter m_providerTypeConverter;
        private readonly NumberParser m_ParserHelper;
        private short m_value;
        private bool m_isError;
        private bool m_isUnsigned;

        public SmallIntValue(string value, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper)
        {
            m_ParserHelper = new NumberParser(value, this);
            m_providerTypeConverter = providerTypeConverter;
            m_typeMapper = typeMapper;
        }

        /// <summary>
        /// Codes 10, 13 and -99 return the boxed short. Any other code goes through the type mapper
        /// as decimal text.
        /// </summary>
        public override object GetValue(int outType)
        {
            if (m_isError)
            {
                return null;
            }

            switch (outType)
            {
                case 10:
                case 13:
                case -99:
                    return m_value;
            }
            string strValue = ValueHelper.IntToString(m_value);
            return m_typeMapper.ConvertType(strValue, outType, m_providerTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_value = 0;
            m_isError = false;
        }

        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                if (m_isUnsigned)
                {
                    // Handles widths 0, 1 and 2. Zero sets the error flag, and other widths keep
                    // the previous value.
                    switch (length)
                    {
                        case 0:
                            m_isError = true;
                            break;
                        case 1:
                            m_value = (short)ByteReader.ReadByte(bytes, offset);
                            break;
                        case 2:
                            // An unsigned 16-bit read cast to short wraps values above 32767:
                            // 40000 becomes -25536.
                            m_value = (short)ByteReader.ReadUInt16(bytes, offset);
                            break;
                    }

                }
                else m_ParserHelper.Write(bytes, offset, length);
            }
            else
            {
                m_isError = true;
            }
        }

        public void ToggleUnsigned(bool IsUnsigned)
        {
            m_isUnsigned = IsUnsigned;
        }

        /// <summary>
        /// Works like the other ParseChars methods: optional sign first, digits added onto m_value,
        /// sign applied last. With "-300" the running values are 3, 30 and 300, and the result is
        /// -300.
        /// </summary>
        public void ParseChars(char[] chars, int index, int length)
        {
            short sign = 1;

            for (int i = 0; i < length; i++)
            {
                char c = chars[index + i];

                if (i == 0)
                {
                    if (c == '-')
                    {
                        sign = -1;
                        continue;
                    }
                    if (c == '+')
                        continue;
                }
                m_value = (short)(m_value * 10 + (c - '0'));
            }

            m_value *= sign;
        }
    }
    /// <summary>
    /// Holds a 64-bit integer column. The binary path accepts 1, 2, 4 or 8 bytes, and the text path
    /// goes through NumberParser.
    /// </summary>
    sealed internal class BigIntValue : ColumnValue, INumberParser
    {
        private readonly TypeMapper m_typeMapper;
        private readonly ProviderTypeConverter m_providerTypeConverter;
        private readonly NumberParser m_ParserHelper;
        private long m_value;
        private bool m_isError;
        private bool m_isUnsigned;
        /// <summary>
        /// Stored from the constructor argument. This class does not read it again.
        /// </summary>
        private bool m_isUnsignedZeroFill;

        public BigIntValue(string value, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper, bool IsUnsignedZeroFill)
        {
            m_ParserHelper = new NumberParser(value, this);
            m_providerTypeConverter = providerTypeConverter;
            m_typeMapper = typeMapper;
            m_isUnsignedZeroFill = IsUnsignedZeroFill;
        }

        /// <summary>
        /// Codes 12, 13 and -99 return the boxed long. Other codes convert it via its decimal text.
        /// </summary>
        public override object GetValue(int outType)
        {
            if (m_isError)
            {
                return null;
            }

            if (outType == 12 || outType == 13 || outType == -99)
            {
                return this.m_value;
            }
            string strValue = ValueHelper.LongToString(m_value);
            return m_typeMapper.ConvertType(strValue, outType, m_providerTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_value = 0;
            m_isError = false;
        }

        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                if (m_isUnsigned)
                {
                    // Zero length is an error. Widths 1, 2, 4 and 8 each use a matching reader,
                    // and any other width leaves m_value unchanged.
                    switch (length)
                    {
                        case 0:
                            m_isError = true;
                            break;
                        case 1:
                            m_value = ByteReader.ReadByte(bytes, offset);
                            break;
                        case 2:
                            m_value = ByteReader.ReadUInt16(bytes, offset);
                            break;
                        case 4:
                            // Uses the local ReadUInt32 so a four-byte value above int.MaxValue
                            // stays positive in the long.
                            m_value = ReadUInt32(bytes, offset);
                            break;
                        case 8:
                            m_value = ByteReader.ReadInt64(bytes, offset);
                            break;
                    }

                }
                else
                {
                    m_ParserHelper.Write(bytes, offset, length);
                }
            }
            else
            {
                m_isError = true;
            }
        }

        public void ToggleUnsigned(bool IsUnsigned)
        {
            m_isUnsigned = IsUnsigned;
        }

        /// <summary>
        /// Accumulates decimal digits into m_value after an optional sign, starting from the zero
        /// that ClearBuffer leaves. "-9" gives 9, which becomes -9.
        /// </summary>
        public void ParseChars(char[] chars, int index, int length)
        {
            long sign = 1;

            for (int i = 0; i < length; i++)
            {
                char c = chars[index + i];

                if (i == 0)
                {
                    if (c == '-')
                    {
                        sign = -1;
                        continue;
                    }
                    if (c == '+')
                        continue;
                }
                m_value = m_value * 10 + (c - 48);
            }

            m_value *= sign;
        }

        /// <summary>
        /// Builds an unsigned 32-bit value from four bytes, lowest byte first. The top byte is
        /// widened to long before its 24-bit shift, so bytes 01 00 00 80 give 0x80000001 =
        /// 2147483649 rather than a negative number.
        /// </summary>
        private long ReadUInt32(byte[] bytes, int offset)
        {
            return ((long)bytes[3 + offset] << 24) | (long)(bytes[2 + offset] << 16) | (long)(bytes[1 + offset] << 8) | (long)bytes[offset];
        }
    }
    /// <summary>
    /// Holds a double column as text. In binary mode the 8-byte value is turned into text first,
    /// and the flag also chooses which of two type mappers does the conversion.
    /// </summary>
    sealed internal class DoubleValue : ColumnValue
    {
        private readonly TypeMapper m_TypeMapper;
        private readonly TypeMapper m_MySQLTypeMapper;
        private readonly ProviderTypeConverter m_ProviderTypeConverter;
        private readonly System.Text.Encoding m_Encoding;
        private string m_value;
        private bool m_isError;
        private bool m_IsBinary;

        public DoubleValue(System.Text.Encoding encoding, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper, TypeMapper mySQLTypeMapper)
        {
            m_Encoding = encoding;
            m_ProviderTypeConverter = providerTypeConverter;
            m_TypeMapper = typeMapper;
            m_MySQLTypeMapper = mySQLTypeMapper;
        }

        /// <summary>
        /// Every result, including the default codes, goes through a type mapper. Codes 13 and -99
        /// are rewritten to 8 so that ConvertType produces the native floating type.
        /// </summary>
        public override object GetValue(int outType)
        {
            if (m_isError)
            {
                return null;
            }

            if (outType == 13 || outType == -99)
            {
                outType = 8;
            }
            // Binary-decoded text is handed to m_MySQLTypeMapper and plain text to m_TypeMapper.
            // This must match the flag that was in force when Write ran.
            if (m_IsBinary)
            {
                return m_MySQLTypeMapper.ConvertType(m_value, outType, m_ProviderTypeConverter.GetCurrent());
            }
            return m_TypeMapper.ConvertType(m_value, outType, m_ProviderTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_value = null;
            m_isError = false;
        }

        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                if (m_IsBinary)
                {
                    // The binary path reads from offset and does not use length. string.Concat on
                    // the boxed double gives the double's default ToString text.
                    m_value = string.Concat((object)ByteReader.ReadDouble(bytes, offset));
                }
                else m_value = m_Encoding.GetString(bytes, offset, length);
            }
            else
            {
                m_isError = true;
            }
        }

        /// <summary>
        /// Despite its name, this switches binary decoding on or off for both Write and GetValue.
        /// </summary>
        public void ToggleUnsignedColumn(bool value)
        {
            m_IsBinary = value;
        }
    }
    /// <summary>
    /// Holds a float column the same way DoubleValue holds a double: as text, with a binary read
    /// option and a second mapper for binary-decoded values.
    /// </summary>
    sealed internal class FloatValue : ColumnValue
    {
        private readonly TypeMapper m_TypeMapper;
        private readonly TypeMapper m_MySQLTypeMapper;
        private readonly ProviderTypeConverter m_ProviderTypeConverter;
        private readonly System.Text.Encoding m_Encoding;
        private string m_value;
        private bool m_isError;
        private bool m_IsBinary;

        public FloatValue(System.Text.Encoding encoding, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper, TypeMapper mySQLTypeMapper)
        {
            m_Encoding = encoding;
            m_ProviderTypeConverter = providerTypeConverter;
            m_TypeMapper = typeMapper;
            m_MySQLTypeMapper = mySQLTypeMapper;
        }

        public override object GetValue(int outType)
        {
            if (m_isError)
            {
                return null;
            }

            // The default codes 13 and -99 become code 15 before conversion, so even native
            // requests pass through a mapper.
            if (outType == 13 || outType == -99)
            {
                outType = 15;
            }
            if (m_IsBinary)
            {
                return m_MySQLTypeMapper.ConvertType(m_value, outType, m_ProviderTypeConverter.GetCurrent());
            }
            return m_TypeMapper.ConvertType(m_value, outType, m_ProviderTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_value = null;
            m_isError = false;
        }

        /// <summary>
        /// In binary mode a float is read from offset, ignoring length, and kept as its ToString
        /// text. Otherwise the slice is decoded with the column encoding.
        /// </summary>
        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                if (m_IsBinary)
                {
                    m_value = string.Concat((object)ByteReader.ReadFloat(bytes, offset));
                }
                else m_value = m_Encoding.GetString(bytes, offset, length);
            }
            else
            {
                m_isError = true;
            }
        }

        /// <summary>
        /// Sets the binary-mode flag that both Write and GetValue check.
        /// </summary>
        public void ToggleToJSON(bool value)
        {
            m_IsBinary = value;
        }
    }
    /// <summary>
    /// Holds a decimal column as decoded text and always converts it on read.
    /// </summary>
    sealed internal class DecimalValue : ColumnValue
    {
        private readonly TypeMapper m_TypeMapper;
        private readonly ProviderTypeConverter m_ProviderTypeConverter;
        private readonly System.Text.Encoding m_Encoding;
        private string m_value;
        private bool m_isError;

        public DecimalValue(System.Text.Encoding encoding, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper)
        {
            m_Encoding = encoding;
            m_ProviderTypeConverter = providerTypeConverter;
            m_TypeMapper = typeMapper;
        }

        public override object GetValue(int outType)
        {
            if (m_isError)
            {
                return null;
            }

            // Codes 13 and -99 are mapped to code 7 so that the default request still goes through
            // ConvertType.
            if (outType == 13 || outType == -99)
            {
                outType = 7;
            }
            return m_TypeMapper.ConvertType(m_value, outType, m_ProviderTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_value = null;
            m_isError = false;
        }

        /// <summary>
        /// The text is decoded immediately, so the source buffer is free for reuse after this call.
        /// </summary>
        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                m_value = m_Encoding.GetString(bytes, offset, length);
            }
            else
            {
                m_isError = true;
            }
        }
    }
    /// <summary>
    /// Holds a date-time column by keeping a reference to its raw bytes. It decodes them only when
    /// GetValue is called: binary layouts of 0, 4, 7 or 11 bytes, or "yyyy-MM-dd
    /// HH:mm:ss[.fraction]" text.
    /// </summary>
    sealed internal class DateTimeValue : ColumnValue
    {
        private readonly TypeMapper m_TypeMapper;
        private readonly ProviderTypeConverter m_ProviderTypeConverter;
        /// <summary>
        /// When set, zero dates read as null. In binary mode an empty value also sets m_IsError, so
        /// later reads of any type return null.
        /// </summary>
        private readonly bool m_ZeroDateAsNull;
        /// <summary>
        /// Despite the name, this is the source zone when time-zone conversion is on. Values are
        /// converted from it to UTC on the text protocol, or to local time otherwise.
        /// </summary>
        private readonly TimeZoneInfo m_UtcTimeZone;
        private readonly System.Text.Encoding m_Encoding;
        private readonly bool m_IsTextProtocol;
        private readonly bool m_ConvertTimeZone;
        /// <summary>
        /// Stored by reference rather than copied, so the caller's buffer must stay unchanged until
        /// GetValue has run.
        /// </summary>
        private byte[] m_Bytes;
        private int m_Offset;
        private int m_Length;
        private bool m_IsError;
        private bool m_IsBinary;

        public DateTimeValue(System.Text.Encoding encoding, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper, bool isTextProtocol, bool zeroDateAsNull, bool convertTimeZone, TimeZoneInfo utcTimeZone)
        {
            this.m_ProviderTypeConverter = providerTypeConverter;
            m_TypeMapper = typeMapper;
            m_IsTextProtocol = isTextProtocol;
            m_ZeroDateAsNull = zeroDateAsNull;
            m_UtcTimeZone = utcTimeZone;
            m_Encoding = encoding;
            m_ConvertTimeZone = convertTimeZone;
        }

        /// <summary>
        /// Codes 5, 6, 13 and -99 return a DateTime, or null for a zero date. Code 17 always
        /// returns null. All other codes return a string: formatted binary fields, or the text
        /// exactly as received. The type mapper is not used.
        /// </summary>
        public override object GetValue(int outType)
        {
            if (m_IsError)
            {
                return null;
            }

            switch (outType)
            {
                case 5:
                case 6:
                case 13:
                case -99:
                    {
                        if (m_IsBinary)
                        {
                            return ParseBinaryDateTime(m_UtcTimeZone, m_Bytes, m_Offset, m_Length, m_IsTextProtocol);
                        }
                        return this.ParseTextDateTime(m_UtcTimeZone, m_Bytes, m_Offset, m_Length, m_Encoding, m_IsTextProtocol);
                    }
                case 17:
                    return null;
            }
            if (m_IsBinary) return FormatBinaryDateTime(m_Bytes, m_Offset, m_Length);
            return GetTextString(m_Bytes, m_Offset, m_Length);
        }

        public override void ClearBuffer()
        {
            m_Bytes = null;
            m_Offset = 0;
            m_Length = 0;
            m_IsError = false;
        }

        /// <summary>
        /// Only the slice bounds are recorded here. Parsing errors therefore show up in GetValue,
        /// not in Write.
        /// </summary>
        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                m_Bytes = bytes;
                m_Offset = offset;
                m_Length = length;
            }
            else
            {
                m_IsError = true;
            }
        }

        /// <summary>
        /// Checks for the zero date first. Then it parses the first 19 characters exactly, adds any
        /// fraction after the 20th character as ticks, and optionally shifts the time zone.
        /// </summary>
        private object ParseTextDateTime(TimeZoneInfo timeZone, byte[] bytes, int offset, int length, Encoding encoding, bool isTextProtocol)
        {
            string trimmedSpaces = encoding.GetString(bytes, offset, length);
            // The provider-type property is read as an int with -1 as the fallback. That picks the
            // zero pattern GetIsDefaultDate compares against.
            if (m_ZeroDateAsNull && StringValue.GetIsDefaultDate(trimmedSpaces, ValueHelper.ToInt32(m_ProviderTypeConverter.GetProperty("MySQLProviderType"), -1)))
            {
                return null;
            }
            // Text shorter than 19 characters makes Substring throw, so this path expects at least
            // the full seconds-precision form.
            System.DateTime dateTime = System.DateTime.ParseExact(trimmedSpaces.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", null);
            if (trimmedSpaces.Length > 19)
            {
                string right = trimmedSpaces.Substring(20);
                // Position 19 holds the separator, so the digits start at 20. The fraction is
                // scaled to 7 digits of 100-nanosecond ticks: ".123" gives 123 × 10^4 = 1,230,000
                // ticks, which is 123 ms.
                dateTime = dateTime.AddTicks((long)(int.Parse(right) * (int)Math.Pow(10.0, (double)(7 - right.Length))));
            }

            // Without conversion the DateTime keeps the default Kind that ParseExact produces and
            // is returned as parsed.
            if (!m_ConvertTimeZone)
            {
                return dateTime;
            }
            TimeZoneInfo timeZone2 = timeZone;
            // Text-protocol values go to UTC and binary-protocol values go to the local zone, both
            // starting from the configured zone.
            if (isTextProtocol)
            {
                return TimeZoneInfo.ConvertTime(dateTime, timeZone2, TimeZoneInfo.Utc);
            }
            return TimeZoneInfo.ConvertTime(dateTime, timeZone2, TimeZoneInfo.Local);
        }

        /// <summary>
        /// The length picks the fields: 4 bytes give the date, 7 add hour, minute and second, and
        /// 11 add a 32-bit microsecond count. A 0-byte value means the zero date.
        /// </summary>
        private object ParseBinaryDateTime(TimeZoneInfo timeZone, byte[] bytes, int offset, int length, bool isTextProtocol)
        {
            bool year = false;
            bool hour = false;
            bool ticks = false;
            switch (length)
            {
                case 0:
                    if (m_ZeroDateAsNull)
                    {
                        // Setting the error flag here, rather than only returning null, makes
                        // later GetValue calls return null for string codes as well.
                        m_IsError = true;
                    }
                    return null;
                case 4:
                    year = true;
                    break;
                case 7:
                    year = true;
                    hour = true;
                    break;
                case 11:
                    year = true;
                    hour = true;
                    ticks = true;
                    break;
            }

            int yearInt = 0;
            int monthInt = 0;
            int dayInt = 0;
            int hourInt = 0;
            int minute = 0;
            int second = 0;
            int microSeconds = 0;

            if (year)
            {
                yearInt = ByteReader.ReadUInt16(bytes, offset);
                monthInt = ByteReader.ReadByte(bytes, offset + 2);
                dayInt = ByteReader.ReadByte(bytes, offset + 3);
            }

            if (hour)
            {
                hourInt = ByteReader.ReadByte(bytes, offset + 4);
                minute = ByteReader.ReadByte(bytes, offset + 5);
                second = ByteReader.ReadByte(bytes, offset + 6);
            }

            if (ticks)
            {
                microSeconds = ByteReader.ReadInt32(bytes, offset + 7);
            }

            // For a 4-byte value the time parts stay at zero, so the result is midnight of that
            // date.
            System.DateTime dateTime = new System.DateTime(yearInt, monthInt, dayInt, hourInt, minute, second);
            if (microSeconds > 0)
            {
                // One microsecond is ten 100-nanosecond ticks, so 250000 µs adds 2,500,000 ticks,
                // which is 0.25 s.
                dateTime = dateTime.AddTicks((long)microSeconds * 10);
            }

            if (!m_ConvertTimeZone)
            {
                return dateTime;
            }
            TimeZoneInfo timeZone2 = timeZone;
            if (isTextProtocol)
            {
                return TimeZoneInfo.ConvertTime(dateTime, timeZone2, TimeZoneInfo.Utc);
            }
            return TimeZoneInfo.ConvertTime(dateTime, timeZone2, TimeZoneInfo.Local);
        }

        private string GetTextString(byte[] bytes, int offset, int length)
        {
            string str = m_Encoding.GetString(bytes, offset, length);
            return str;
        }

        /// <summary>
        /// Rebuilds display text from the binary fields using the same length rules as
        /// ParseBinaryDateTime. An empty value gives the all-zero text unless zero dates read as
        /// null.
        /// </summary>
        private string FormatBinaryDateTime(byte[] bytes, int offset, int length)
        {
            bool year = false;
            bool hour = false;
            bool ticks = false;
            switch (length)
            {
                case 0:
                    if (m_ZeroDateAsNull)
                    {
                        m_IsError = true;
                        return null;
                    }
                    // When m_ZeroDateAsNull is false, a 0-byte value comes back as the literal
                    // zero date-time string instead of null.
                    return "0000-00-00 00:00:00";
                case 4:
                    year = true;
                    break;
                case 7:
                    year = true;
                    hour = true;
                    break;
                case 11:
                    year = true;
                    hour = true;
                    ticks = true;
                    break;
            }

            // Each part is zero-padded to a fixed width. Year 2021, month 3, day 7 becomes
            // "2021-03-07", and 9:05:00 adds " 09:05:00".
            TextBuilder builder = new TextBuilder();

            if (year)
            {
                builder.Append(this.m_pad(ByteReader.ReadUInt16(bytes, offset), 4)).Append("-");
                builder.Append(this.m_pad(ByteReader.ReadByte(bytes, offset + 2), 2)).Append("-");
                builder.Append(this.m_pad(ByteReader.ReadByte(bytes, offset + 3), 2));
            }

            if (hour)
            {
                builder.Append(" ");
                builder.Append(this.m_pad(ByteReader.ReadByte(bytes, offset + 4), 2)).Append(":");
                builder.Append(this.m_pad(ByteReader.ReadByte(bytes, offset + 5), 2)).Append(":");
                builder.Append(this.m_pad(ByteReader.ReadByte(bytes, offset + 6), 2));
            }

            if (ticks)
            {
                builder.Append(".");
                // Microseconds are padded to six digits, so 1500 becomes ".001500".
                builder.Append(this.m_pad(ByteReader.ReadInt32(bytes, offset + 7), 6));
            }

            return builder.ToString();
        }

        public void ToggleIsBinary(bool value)
        {
            m_IsBinary = value;
        }

        /// <summary>
        /// Left-pads the decimal form with zeros up to len characters. Longer numbers are not cut:
        /// 12345 with length 4 stays "12345".
        /// </summary>
        private string m_pad(int value, int len)
        {
            string str = value.ToString().PadLeft(len, '0');
            return str;
        }
    }
    /// <summary>
    /// Holds a date column as a reference to its bytes. It yields a MySqlDate for the default
    /// codes, or text passed to the type mapper, and treats the year type as a special case.
    /// </summary>
    sealed internal class DateValue : ColumnValue
    {
        private readonly TypeMapper m_TypeMapper;
        private readonly ProviderTypeConverter m_ProviderTypeConverter;
        private readonly System.Text.Encoding m_StringEncoding;
        private readonly bool m_ZeroDateAsNull;
        /// <summary>
        /// When set, dates that fail the range checks in ReadDate read as null instead of throwing.
        /// </summary>
        private readonly bool m_InvalidDateAsNull;
        private byte[] m_Bytes;
        private int m_Offset;
        private int m_Length;
        private bool m_IsError;
        private bool m_Binary;

        public DateValue(System.Text.Encoding encoding, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper, bool zeroDateAsNull, bool invalidDateAsNull)
        {
            m_StringEncoding = encoding;
            m_ProviderTypeConverter = providerTypeConverter;
            m_TypeMapper = typeMapper;
            m_ZeroDateAsNull = zeroDateAsNull;
            m_InvalidDateAsNull = invalidDateAsNull;
        }

        /// <summary>
        /// The provider-type property is compared with the text "13" on every call to decide
        /// whether the column holds only a year.
        /// </summary>
        public override object GetValue(int outType)
        {
            if (m_IsError)
            {
                return null;
            }

            bool isYear = ValueHelper.ValueEquals(string.Concat((object)13), m_ProviderTypeConverter.GetProperty("MySQLProviderType"));
            switch (outType)
            {
                case 5:
                case 6:
                case 17:
                case 13:
                case -99:
                    {
                        if (isYear)
                        {
                            // A year-only column is rendered as year text and parsed with the
                            // "yyyy" pattern. The full-date ReadDate path is skipped.
                            string yearText = m_GetReadyStringValue(m_Bytes, m_Offset, m_Length, m_StringEncoding, true);
                            return MySqlDate.Parse(yearText, "yyyy");
                        }
                        return this.ReadDate(m_Bytes, m_Offset, m_StringEncoding);
                    }
            }
            // Non-native codes get the string form, which is year-only when isYear is set, and
            // convert it through the type mapper.
            string value = m_GetReadyStringValue(m_Bytes, m_Offset, m_Length, m_StringEncoding, isYear);
            return m_TypeMapper.ConvertType(value, outType, m_ProviderTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_Bytes = null;
            m_IsError = false;
        }

        /// <summary>
        /// Keeps a reference to the caller's buffer, so it must stay valid until GetValue.
        /// </summary>
        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                m_Bytes = bytes;
                m_Offset = offset;
                m_Length = length;
            }
            else
            {
                m_IsError = true;
            }
        }

        /// <summary>
        /// Reads year, month and day either from binary (2-byte year, then one byte each) or from
        /// fixed text positions in "yyyy-MM-dd" (columns 0–3, 5–6 and 8–9). m_Length is not used.
        /// </summary>
        private MySqlDate ReadDate(byte[] bytes, int index, Encoding encoding)
        {
            int year;
            int month;
            int day;
            if (m_Binary)
            {
                year = ByteReader.ReadUInt16(bytes, index);
                month = ByteReader.ReadByte(bytes, index + 2);
                day = ByteReader.ReadByte(bytes, index + 3);
            }
            else
            {
                year = int.Parse(encoding.GetString(bytes, index, 4));
                month = int.Parse(encoding.GetString(bytes, index + 5, 2));
                day = int.Parse(encoding.GetString(bytes, index + 8, 2));
            }

            // The all-zero date is checked before the range test, so with m_ZeroDateAsNull it
            // gives null even when m_InvalidDateAsNull is false.
            if (m_ZeroDateAsNull && year == 0 && month == 0 && day == 0)
            {
                return null;
            }
            // Rejects year 0, month outside 1–12 and day outside 1–31. For example, "2021-13-01"
            // returns null or throws, depending on m_InvalidDateAsNull.
            if (year == 0 || month == 0 || month > 12 || day == 0 || day > 31)
            {
                if (m_InvalidDateAsNull)
                {
                    return null;
                }
                throw new Exception("Date value is invalid.");
            }
            return new MySqlDate(year, month, day);
        }

        /// <summary>
        /// Produces the text form of the stored date. Binary fields are formatted here, and text
        /// bytes are decoded unchanged whatever yearOnly is.
        /// </summary>
        private string m_GetReadyStringValue(byte[] bytes, int index, int length, Encoding encoding, bool yearOnly)
        {
            TextBuilder builder = new TextBuilder();
            if (m_Binary)
            {
                if (length == 0)
                {
                    // An empty binary value gives the zero date text even when yearOnly is true.
                    return "0000-00-00";
                }
                if (yearOnly)
                {
                    // The year-only text is not padded, so a stored year of 5 gives "5" rather
                    // than "0005".
                    builder.Append((object)ByteReader.ReadUInt16(bytes, index));
                }
                else
                {
                    builder.Append(this.m_pad(ByteReader.ReadUInt16(bytes, index), 4)).Append("-");
                    builder.Append(this.m_pad(ByteReader.ReadByte(bytes, index + 2), 2)).Append("-");
                    builder.Append(this.m_pad(ByteReader.ReadByte(bytes, index + 3), 2));
                }
            }
            else
            {
                builder.Append(m_StringEncoding.GetString(bytes, index, length));
            }

            return builder.ToString();
        }

        public void ToggleIsBinary(bool value)
        {
            m_Binary = value;
        }

        private string m_pad(int value, int len)
        {
            string str = value.ToString().PadLeft(len, '0');
            return str;
        }
    }
    /// <summary>
    /// Holds a time column as a reference to its bytes. GetValue turns it into
    /// "[-]H:MM:SS[.fraction]" text, then either parses that into a TimeSpan or passes it to the
    /// type mapper.
    /// </summary>
    sealed internal class TimeValue : ColumnValue
    {
        private readonly TypeMapper m_TypeMapper;
        private readonly ProviderTypeConverter m_ProviderTypeConverter;
        private readonly System.Text.Encoding m_StringEncoding;
        private byte[] m_Bytes;
        private int m_Offset;
        private int m_Length;
        private bool m_IsError;
        private bool m_IsBinary;

        public TimeValue(Encoding encoding, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper)
        {
            m_StringEncoding = encoding;
            m_ProviderTypeConverter = providerTypeConverter;
            m_TypeMapper = typeMapper;
        }

        public override object GetValue(int outType)
        {
            if (m_IsError)
            {
                return null;
            }

            // The text form is built before the switch, so binary values are always formatted
            // first, even when a TimeSpan is requested.
            string strTimeSpan = this.m_GetReadyStringValue(m_Bytes, m_Offset, m_Length, m_StringEncoding);
            switch (outType)
            {
                case 5:
                case 6:
                case 17:
                case 13:
                case -99:
                    return ParseTimeSpan(strTimeSpan);
                default:
                    return m_TypeMapper.ConvertType(strTimeSpan, outType, m_ProviderTypeConverter.GetCurrent());
            }
        }

        public override void ClearBuffer()
        {
            m_Bytes = null;
            m_IsError = false;
        }

        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                m_Bytes = bytes;
                m_Offset = offset;
                m_Length = length;
            }
            else
            {
                m_IsError = true;
            }
        }

        /// <summary>
        /// Splits the text on its last dot. The fraction is taken after the dot, and seconds,
        /// minutes and hours are taken at fixed offsets before it, or before the end when there is
        /// no dot. Hours may exceed 23.
        /// </summary>
        private object ParseTimeSpan(string timeSpan)
        {
            int hours = 0;
            int minutes = 0;
            int seconds = 0;
            int fraction = 0;
            int num = -1;
            int length = 0;
            if (timeSpan == null)
            {
                return null;
            }
            try
            {
                length = timeSpan.Length;
                num = timeSpan.LastIndexOf('.');
                // A dot in the first or last position does not count as a fraction separator, and
                // the whole string is treated as H:MM:SS.
                if (num > 0 && num < length - 1)
                {
                    fraction = int.Parse((StringHelper.SubstringFrom(timeSpan, num + 1) + "00").Substring(0, 3));
                    seconds = int.Parse(StringHelper.SubstringBetween(timeSpan, num - 2, num));
                    minutes = int.Parse(StringHelper.SubstringBetween(timeSpan, num - 5, num - 3));
                    hours = int.Parse(StringHelper.SubstringBetween(timeSpan, 0, num - 6));
                }
                else
                {
                    // Counting from the end, "26:04:05" gives seconds "05", minutes "04" and hours
                    // "26", which is 26 hours, 4 minutes and 5 seconds.
                    seconds = int.Parse(StringHelper.SubstringFrom(timeSpan, length - 2));
                    minutes = int.Parse(StringHelper.SubstringBetween(timeSpan, length - 5, length - 3));
                    hours = int.Parse(StringHelper.SubstringBetween(timeSpan, 0, length - 6));
                }

                // The sign is carried only by the hours text, so the other parts are negated to
                // match. "-01:30:00" then gives -1 h and -30 min instead of -30 min in total.
                if (hours < 0)
                {
                    minutes = -minutes;
                    seconds = -seconds;
                    fraction = -fraction;
                }
                // The fraction is padded or cut to three digits and passed as milliseconds, so
                // ".5" gives 500 ms.
                return new TimeSpan(0, hours, minutes, seconds, fraction);
            }
            catch (Exception)
            {
                // Any parse or substring failure is replaced by this error, which carries the
                // original text and the type name.
                throw ErrorFactory.Create("Parse", "The data format of the value '{0}' is invalid for type '{1}'.", new object[] { timeSpan, "Time" });
            }
        }

        /// <summary>
        /// For binary values, byte 0 is the sign and bytes 1–4 hold a day count. Bytes 5–7 hold
        /// hour, minute and second, and bytes 8–11 an optional fraction. Text values are decoded
        /// unchanged.
        /// </summary>
        private string m_GetReadyStringValue(byte[] bytes, int index, int length, Encoding encoding)
        {
            TextBuilder builder = new TextBuilder();
            if (m_IsBinary)
            {
                bool flag = false;
                bool flag2 = false;
                bool flag3 = false;
                // An empty binary value reads as midnight rather than null.
                if (length == 0)
                {
                    return "00:00:00";
                }
                if (length == 8)
                {
                    flag = true;
                    flag2 = true;
                }
                else if (length == 12)
                {
                    flag = true;
                    flag2 = true;
                    flag3 = true;
                }
                // The sign byte is read for every non-empty binary length. Any non-zero value adds
                // the leading minus.
                int isNegative = ByteReader.ReadByte(bytes, index);
                if (isNegative > 0)
                {
                    builder.Append("-");
                }

                int days = 0;
                if (flag)
                {
                    days = ByteReader.ReadInt32(bytes, index + 1);
                }

                if (flag2)
                {
                    // Whole days are folded into the hour field, so 1 day and 2 hours gives "26",
                    // which ParseTimeSpan reads back as 26 hours.
                    builder.Append(this.m_pad(days * 24 + ByteReader.ReadByte(bytes, index + 5), 2)).Append(":");
                    builder.Append(this.m_pad(ByteReader.ReadByte(bytes, index + 6), 2)).Append(":");
                    builder.Append(this.m_pad(ByteReader.ReadByte(bytes, index + 7), 2));
                }

                if (flag3)
                {
                    builder.Append(".");
                    // The fraction is appended as a plain integer with no padding.
                    builder.Append((object)ByteReader.ReadInt32(bytes, index + 8));
                }
            }
            else
            {
                builder.Append(m_StringEncoding.GetString(bytes, index, length));
            }
            return builder.ToString();
        }

        public void ToggleIsBinary(bool value)
        {
            m_IsBinary = value;
        }

        private string m_pad(int value, int len)
        {
            string str = value.ToString().PadLeft(len, '0');
            return str;
        }
    }
    /// <summary>
    /// Holds a binary column as its own copy of the field bytes. It returns the array directly or
    /// as text for conversion.
    /// </summary>
    sealed internal class BinaryValue : ColumnValue
    {
        private readonly TypeMapper m_TypeMapper;
        private readonly ProviderTypeConverter m_ProviderTypeConverter;
        private readonly Encoding m_StringEncoding;
        private byte[] m_Bytes;
        private bool m_IsError;

        public BinaryValue(System.Text.Encoding stringEncoding, ProviderTypeConverter providerTypeConverter, TypeMapper typeMapper)
        {
            m_ProviderTypeConverter = providerTypeConverter;
            m_TypeMapper = typeMapper;
            this.m_StringEncoding = stringEncoding;
        }

        public override object GetValue(int outType)
        {
            if (m_IsError)
            {
                return null;
            }
            // Codes 1, 13 and -99 return the stored array itself, so callers that change it change
            // the held value.
            switch (outType)
            {
                case 1:
                case 13:
                case -99:
                    return m_Bytes;
            }
            string text = "";
            // When the provider type equals "16", the bytes are read through
            // ByteReader.ReadBitValue and formatted as a number. Otherwise they are decoded with
            // the string encoding.
            if (ValueHelper.ValueEquals(string.Concat((object)16), m_ProviderTypeConverter.GetProperty("MySQLProviderType")))
            {
                text = string.Concat((object)ByteReader.ReadBitValue(m_Bytes, 0, m_Bytes.Length));
            }
            else
            {
                text = m_StringEncoding.GetString(m_Bytes, 0, m_Bytes.Length);
            }
            return m_TypeMapper.ConvertType(text, outType, m_ProviderTypeConverter.GetCurrent());
        }

        public override void ClearBuffer()
        {
            m_Bytes = null;
            m_IsError = false;
        }

        public override void Write(byte[] bytes, int offset, int length)
        {
            if (length >= 0)
            {
                // Unlike the date and time holders, this copies the slice, so the caller may reuse
                // its buffer immediately. A zero length gives an empty array.
                m_Bytes = new byte[length];
                ByteArrayHelper.Copy(bytes, offset, m_Bytes, 0, length);
            }
            else m_IsError = true;
        }
    }
}
