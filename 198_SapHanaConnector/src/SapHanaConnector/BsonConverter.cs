/*
 * Converts single column values between .NET objects and a byte layout in which each written value
 * starts with its type code, followed by fixed-width data or by a length prefix and data. On the
 * read side, ReadDocument and ReadElement walk a ResponseStream and record each value's start
 * position and byte length in a ValuePart, seeking past it. ReadValue later decodes one value from
 * a byte buffer, after IsNull has checked that type's null marker. On the write side, GetValueSize
 * predicts exactly the byte count that WriteValue writes and passes to the PacketCursor, so the
 * two must agree case by case. Strings are encoded by hand, one to three bytes per UTF-16 char
 * with WriteLength's prefix, and date/time types go through milliseconds or ticks from UnixEpoch
 * plus fixed offsets and a +1.
 */
using System;
using System.Linq;
using System.Text;
namespace SapHanaConnector
{
    /// <summary>
    /// Has only static members, and the private constructor keeps it from being created.
    /// </summary>
    internal sealed class BsonConverter
    {
        #region support
        /// <summary>
        /// Shared Encoding instances; Utf8Encoding is the one WriteStringElement passes both to
        /// GetByteCount and to the writer.
        /// </summary>
        public static readonly System.Text.Encoding AsciiEncoding = System.Text.Encoding.ASCII;
        public static readonly System.Text.Encoding UnicodeEncoding = System.Text.Encoding.Unicode;
        public static readonly System.Text.Encoding Utf8Encoding = System.Text.Encoding.UTF8;
        #endregion
        static char[] kHexCharTable = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Base instant for every date/time conversion below. Its Kind is Local, but the
        /// conversions subtract and add raw Ticks and milliseconds, so no time zone shift enters
        /// the arithmetic.
        /// </summary>
        private static System.DateTime UnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Local);
        /// <summary>
        /// LongDate_FromCSharp adds this with 1 to the ticks since UnixEpoch, and LongDate_ToCSharp
        /// subtracts both again.
        /// </summary>
        private static long LongDateOffset = 621357696000000000L;
        /// <summary>
        /// SecondDateOffsetMillis / 1000 equals SecondDateOffset, so SecondDate_FromCSharp and
        /// SecondDate_ToCSharp shift by the same number of seconds.
        /// </summary>
        private static long SecondDateOffsetMillis = 62135769600000L;
        private static long SecondDateOffset = 62135769600L;
        /// <summary>
        /// IsNull treats these values as null for their types; LongDateNull and SecondDateNull are
        /// also the starting value of num in WriteValue's LongDate and SecondDate branches.
        /// </summary>
        private static long LongDateNull = 3155380704000000001L;
        private static long SecondDateNull = 315538070401L;
        private static long DecimalNullHigh = 8070450532247928832L;
        private static long TimestampNull = 16777217L;
        /// <summary>
        /// Equals -(UnixEpoch.Ticks / 10000), so adding it to UnixEpoch lands exactly on
        /// DateTime.MinValue. The LongDate and DayDate readers clamp to it, so AddMilliseconds does
        /// not throw ArgumentOutOfRangeException for values earlier than that.
        /// </summary>
        private const long MinMilliseconds = -62135596800000L;

        /// <summary>
        /// Type codes that ReadValue, ReadElement, WriteValue, GetValueSize and IsNull switch on.
        /// Several codes with no name here are listed in those switches and only throw.
        /// </summary>
        private const int TypeNull = 0;
        private const int TypeTinyInt = 1;
        private const int TypeSmallInt = 2;
        private const int TypeInteger = 3;
        private const int TypeBigInt = 4;
        private const int TypeDecimal = 5;
        private const int TypeReal = 6;
        private const int TypeDouble = 7;
        private const int TypeChar = 8;
        private const int TypeVarChar = 9;
        private const int TypeNChar = 10;
        private const int TypeNVarChar = 11;
        private const int TypeBinary = 12;
        private const int TypeVarBinary = 13;
        private const int TypeDate = 14;
        private const int TypeTime = 15;
        private const int TypeTimestamp = 16;
        private const int TypeClob = 25;
        private const int TypeNClob = 26;
        private const int TypeBlob = 27;
        private const int TypeBoolean = 28;
        private const int TypeString = 29;
        private const int TypeNString = 30;
        private const int TypeBLocator = 31;
        private const int TypeNLocator = 32;
        private const int TypeBString = 33;
        private const int TypeAbapStream = 47;
        private const int TypeAbapStruct = 48;
        private const int TypeText = 51;
        private const int TypeShortText = 52;
        private const int TypeBinText = 53;
        private const int TypeAlphanum = 55;
        private const int TypeLongDate = 61;
        private const int TypeSecondDate = 62;
        private const int TypeDayDate = 63;
        private const int TypeSecondTime = 64;
        private const int TypeGeometry = 74;
        private const int TypePoint = 75;

        #region
        private BsonConverter()
        {
        }
        /// <summary>
        /// Counts one byte for a char below 128, two below 2048 and three otherwise. A surrogate
        /// pair therefore counts as two 3-byte units, 6 bytes, which matches what WriteOneChar
        /// writes for it. The result sizes the length prefix in WriteValue and WriteStringValue, so
        /// it must stay in step with WriteOneChar.
        /// </summary>
        public static int Utf8Length(string value)
        {
            int bytes = 0;
            int i = 0;
            int length = value.Length;
            while (i < length)
            {
                char c = value[i];
                if (c < 128)
                {
                    bytes += 1;
                }
                else if (c < 2048)
                {
                    bytes += 2;
                }
                else
                {
                    bytes += 3;
                }

                i++;
            }
            return bytes;
        }
        /// <summary>
        /// Encodes one char with the same three size classes as Utf8Length and returns the count.
        /// Each ii call is counted as one byte. Example: 'é' (233) gives 233 &gt;&gt; 6 = 3 | 0xC0
        /// = 0xC3, then 233 &amp; 0x3F = 0x29 | 0x80 = 0xA9.
        /// </summary>
        static int WriteOneChar(char c, BsonWriter p)
        {
            int bytes = 0;
            if (c < 128)
            {
                p.ii((byte)(c & 0x7F));
                bytes++;
            }
            else if (c < 2048)
            {
                p.ii((byte)(((c >> 6) & 0x1F) | 0xC0));
                p.ii((byte)((c & 0x3F) | 0x80));
                bytes += 2;
            }
            else
            {
                // Three-byte form, e.g. 0x20AC: 0x2 | 0xE0 = 0xE2, then 0x02 | 0x80 = 0x82, then
                // 0x2C | 0x80 = 0xAC.
                p.ii((byte)(((c >> 12) & 0xF) | 0xE0));
                p.ii((byte)(((c >> 6) & 0x3F) | 0x80));
                p.ii((byte)((c & 0x3F) | 0x80));
                bytes += 3;
            }

            return bytes;
        }
        /// <summary>
        /// Same size rule as WriteOneChar, without writing; Utf8ByteCount sums it.
        /// </summary>
        public static int CharUtf8Length(char c)
        {
            int bytes = 0;
            if (c < 128)
            {
                bytes++;
            }
            else if (c < 2048)
            {
                bytes += 2;
            }
            else
            {
                bytes += 3;
            }

            return bytes;
        }
        /// <summary>
        /// Returns the sum of WriteOneChar's counts, which equals Utf8Length(value). WriteValue
        /// adds this to the type byte and prefix sizes when it records the column offset.
        /// </summary>
        public static int WriteString(BsonWriter p, string value)
        {
            int bytes = 0;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                bytes += WriteOneChar(c, p);
            }
            return bytes;
        }

        /// <summary>
        /// Gives the same total as Utf8Length; GetValueSize uses it for the data part of a string's
        /// size.
        /// </summary>
        public static int Utf8ByteCount(string szWide)
        {
            int nLen = 0;
            for (int i = 0; i < szWide.Length; ++i)
            {
                nLen += CharUtf8Length(szWide[i]);
            }
            return nLen;
        }

        /// <summary>
        /// The 2 counted covers the length prefix, which holds the UTF-8 byte count of the string.
        /// </summary>
        public static int WriteStringElement(BsonWriter p, string szWide)
        {
            p.iy(BsonConverter.Utf8Encoding.GetByteCount(szWide));

            int nBytesWritten = 2;
            nBytesWritten += p.PD(szWide, BsonConverter.Utf8Encoding);

            return nBytesWritten;
        }

        /// <summary>
        /// A length of 0 returns "" without reading the buffer. A char array of length entries is
        /// always large enough, because each decoded char uses at least one byte. Only the
        /// charsRead chars actually produced go into the string.
        /// </summary>
        public static string DecodeUtf8(byte[] b, int offset, int length)
        {
            if (0 == length)
                return "";

            char[] chars = new char[length];
            int charsRead = GetCharsFromUnicode(b, offset, length, chars, 0, length);
            return new string(chars, 0, charsRead);
        }

        /// <summary>
        /// Decodes 1-, 2- and 3-byte UTF-8 sequences from srcBuf into trgBuf. It stops at whichever
        /// comes first: srcPos + srcCnt, the end of srcBuf, trgPos + trgCnt or the end of trgBuf.
        /// </summary>
        private static int GetCharsFromUnicode(byte[] srcBuf, int srcPos, int srcCnt, char[] trgBuf, int trgPos, int trgCnt)
        {
            int trgStart = trgPos;
            int srcStop = Math.Min(srcPos + srcCnt, srcBuf.Length);
            int trgStop = Math.Min(trgPos + trgCnt, trgBuf.Length);

            while (srcPos < srcStop && trgPos < trgStop)
            {
                byte b1 = srcBuf[srcPos];
                if ((b1 & 0x80) == 0x0)
                {
                    trgBuf[trgPos] = (char)b1;
                    ++srcPos;
                }
                else if ((b1 & 0xE0) == 0xC0)
                {
                    byte b2 = srcBuf[srcPos + 1];
                    // Example: 0xC3 0xA9 gives (0x03 << 6) + 0x29 = 233, 'é'.
                    trgBuf[trgPos] = (char)((((short)b1 & 0x1F) << 6) + ((short)b2 & 0x3F));
                    srcPos += 2;
                }
                else if ((b1 & 0xF0) == 0xE0)
                {
                    byte b2 = srcBuf[srcPos + 1];
                    byte b3 = srcBuf[srcPos + 2];
                    // Example: 0xE2 0x82 0xAC gives (0x2 << 12) + (0x02 << 6) + 0x2C = 0x20AC.
                    trgBuf[trgPos] = (char)((((short)b1 & 0xF) << 12) + (((short)b2 & 0x3F) << 6) + ((short)b3 & 0x3F));
                    srcPos += 3;
                }

                ++trgPos;
            }

            // This is the number of chars written, which is not the number of bytes consumed.
            int ret = trgPos - trgStart;
            return ret;
        }

        /// <summary>
        /// variantPos points at the value's leading byte. IsNull inspects that byte or the bytes
        /// after it, and every case then reads from one position further on. variantLength is used
        /// only by the variable-length, text and binary cases.
        /// </summary>
        public static object ReadValue(int type,
                                       byte[] variantBuffer,
                                       int variantPos,
                                       int variantLength,
                                       bool nullable)
        {
            // This check comes before the switch, and IsNull throws for any code it does not list,
            // so an unknown type fails here.
            if (IsNull(type, variantBuffer, variantPos, nullable))
                return null;

            // Skips the leading byte; all offsets below are relative to the first data byte.
            variantPos++;

            object value = null;
            byte[] shortBuff;
            switch (type)
            {
                case TypeNull:
                    break;

                case TypeTinyInt:
                    value = ValueReader.K(variantBuffer, variantPos);
                    break;

                case TypeSmallInt:
                    {
                        int res = ValueReader.V(variantBuffer, variantPos);
                        // Maps the unsigned reading to a signed short: 65535 becomes -1, 32768
                        // becomes -32768, 32767 stays.
                        value = (short)(res > 32767 ? res - 65536 : res);
                    }
                    break;

                case TypeInteger:
                    value = ValueReader.Q(variantBuffer, variantPos);
                    break;

                case TypeBigInt:
                    value = ValueReader.h(variantBuffer, variantPos);
                    break;

                case TypeDecimal:
                    {
                        // The first 8 bytes go into res2 and the next 8 into res1, and both go to
                        // ValueReader.s. This is the reverse order of SplitDecimal's output, which
                        // WriteValue writes low half first.
                        long res2 = ValueReader.h(variantBuffer, variantPos);
                        long res1 = ValueReader.h(variantBuffer, variantPos + 8);
                        value = ValueReader.s(res2, res1);
                    }
                    break;
                case TypeReal:
                    value = ValueReader.e(variantBuffer, variantPos);
                    break;

                case TypeDouble:
                    value = ValueReader.f(variantBuffer, variantPos);
                    break;

                case TypeChar:
                case TypeVarChar:
                case TypeNChar:
                case TypeNVarChar:
                case TypeString:
                case TypeNString:
                case TypeShortText:
                    // Text types decode variantLength bytes with DecodeUtf8, so a zero length
                    // gives "".
                    value = DecodeUtf8(variantBuffer, variantPos, variantLength);
                    break;

                case TypeClob:
                case TypeNClob:
                case TypeText:
                case TypeBinText:
                    value = DecodeUtf8(variantBuffer, variantPos, variantLength);
                    break;

                case TypeBlob:
                    // BLOB data is returned as a new array of exactly variantLength bytes, filled
                    // by BufferHelper.G from variantPos.
                    shortBuff = new byte[variantLength];
                    BufferHelper.G(variantBuffer, variantPos, shortBuff, 0, variantLength);
                    value = shortBuff;
                    break;

                case TypeDate:
                    {
                        // The date sits in the 5 bytes ReadElement records for TypeDate: year at
                        // offset 0, month at 2 and day at 3.
                        int year = ValueReader.V(variantBuffer, variantPos);
                        int month = ValueReader.K(variantBuffer, variantPos + 2);
                        int day = ValueReader.V(variantBuffer, variantPos + 3);

                        value = new BsonTime(year, month, day);
                    }
                    break;

                case TypeTime:
                    {
                        // The time sits in the 4 bytes ReadElement records for TypeTime: hour at
                        // offset 0, minute at 1, and the field kept as millisecond at 2.
                        int hour = ValueReader.K(variantBuffer, variantPos);
                        int minute = ValueReader.K(variantBuffer, variantPos + 1);
                        int millisecond = ValueReader.V(variantBuffer, variantPos + 2);

                        value = new BsonTime(0, 0, 0, hour, minute, millisecond);
                    }
                    break;

                case TypeTimestamp:
                    {
                        // A timestamp is 9 bytes: a 5-byte date followed by a 4-byte time. Each
                        // part is copied into its own buffer after a one-byte placeholder and
                        // decoded through the TypeDate and TypeTime cases at position 0, because
                        // the recursive call skips the first byte as its leading byte, as it does
                        // for every value.
                        shortBuff = new byte[6];
                        byte[] shortBuff1 = new byte[5];
                        BufferHelper.G(variantBuffer, variantPos, shortBuff, 1, 5);
                        BufferHelper.G(variantBuffer, variantPos + 5, shortBuff1, 1, 4);

                        BsonTime timeValue = (BsonTime)ReadValue(TypeDate, shortBuff, 0, 0, nullable);
                        BsonTime timeTZValue = (BsonTime)ReadValue(TypeTime, shortBuff1, 0, 0, nullable);

                        // When both halves decode, the three values from the date half and the
                        // four from the time half go into one BsonTime. If IsNull flags one half,
                        // the other half is returned alone, and if both are flagged the result is
                        // null.
                        if (timeValue != null && timeTZValue != null)
                        {
                            value = new BsonTime(timeValue.I(),
                                                    timeValue.o(),
                                                    timeValue.M(),
                                                    timeTZValue.Aq(),
                                                    timeTZValue.At(),
                                                    timeTZValue.Ap(),
                                                    timeTZValue.AL());
                        }
                        else
                        {
                            if (timeValue != null)
                                value = timeValue;
                            else
                            {
                                if (timeTZValue != null)
                                    value = timeTZValue;
                                else
                                    value = null;
                            }
                        }
                    }
                    break;

                case TypeBinary:
                case TypeVarBinary:
                case TypeBString:
                case TypeGeometry:
                case TypePoint:
                    // Binary-like types are returned as a new byte array of variantLength bytes,
                    // the same as BLOB.
                    shortBuff = new byte[variantLength];
                    BufferHelper.G(variantBuffer, variantPos, shortBuff, 0, variantLength);
                    value = shortBuff;
                    break;

                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                    {
                        string errorMessage = "";
                        string tmpStr = "The data type '{0}' is not supported.";
                        object[] tmpargs = new object[1];
                        tmpargs[0] = (int)type;
                        throw ResourceLocalizer.CreateException(errorMessage, tmpStr, tmpargs);
                    }

                case TypeBoolean:
                    // Any nonzero byte reads as true.
                    value = ValueReader.K(variantBuffer, variantPos) != 0;
                    break;

                case TypeBLocator:
                case TypeNLocator:
                    throw new System.Exception("no support type " + type);

                case TypeDayDate:
                    {
                        int retValue = ValueReader.Q(variantBuffer, variantPos);
                        // The raw day number is converted by DayDate_ToCSharp; SecondDate,
                        // LongDate and SecondTime below likewise go through their _ToCSharp
                        // converters.
                        value = DayDate_ToCSharp(retValue);
                        break;
                    }
                case TypeLongDate:
                    {
                        long retValue = ValueReader.h(variantBuffer, variantPos);
                        value = LongDate_ToCSharp(retValue);
                        break;
                    }
                case TypeSecondDate:
                    {
                        long retValue = ValueReader.h(variantBuffer, variantPos);
                        value = SecondDate_ToCSharp(retValue);
                        break;
                    }
                case TypeSecondTime:
                    {
                        int retValue = ValueReader.Q(variantBuffer, variantPos);
                        value = SecondTime_ToCSharp(retValue);
                        break;
                    }
                case TypeAlphanum:
                    // Alphanum skips one more byte than the other text types. Example:
                    // variantLength 5 decodes the 4 bytes starting at variantPos + 1.
                    value = DecodeUtf8(variantBuffer, variantPos + 1, variantLength - 1);
                    break;

                case TypeAbapStream:
                case TypeAbapStruct:
                case 50:
                    throw new System.Exception("no support type " + type);

                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                case 54:
                case 56:
                case 65:
                case 66:
                case 71:
                case 72:
                case 73:
                case 76:
                case 77:
                case 78:
                case 79:
                case 80:
                    throw new System.Exception("no support type " + type);
            }

            return value;
        }
        #endregion


        #region serialize
        /// <summary>
        /// Reads a count of elements, then one ValuePart per element through ReadElement, all with
        /// the same WhoCall type code. The result is a PartCollection over that array.
        /// </summary>
        public static PartCollection ReadDocument(int WhoCall, ResponseStream message)
        {
            int descNum = 0;
            int len = message.BD();
            // A first byte of 0xFF or 0 means no elements, which gives an empty array and an empty
            // PartCollection.
            if (len != 0xFF && len != 0)
                descNum = (int)ReadHelpers.ReadIndex(message);

            ValuePart[] list = new ValuePart[descNum];

            // ReadElement's hasMoreData result is ignored here.
            for (int i = 0; i < descNum; ++i)
            {
                list[i] = new ValuePart();

                ReadElement(WhoCall, message, list[i]);
            }

            PartCollection retList = new PartCollection(list);
            return retList;
        }
        /// <summary>
        /// Records where one value's data starts (FirstValue) and how many bytes it spans
        /// (SecondValue), then seeks past it. WhoCall selects the layout. The result is true only
        /// for a CLOB, NCLOB or BLOB descriptor whose options byte has bit value 4 clear.
        /// </summary>
        public static bool ReadElement(int WhoCall, ResponseStream message, ValuePart desc)
        {
            bool hasMoreData = false;
            int len = 0;
            int indicator = 0;
            switch (WhoCall)
            {
                case TypeNull:
                    {
                        break;
                    }
                case TypeTinyInt:
                    {
                        // Integer types first read one byte. A zero byte leaves a zero-length
                        // value; any other byte gives the fixed width, which is 1 here and 2, 4
                        // and 8 for SmallInt, Integer and BigInt.
                        len = message.BD();

                        desc.SetFirstValue(message.GetPosition());

                        if (len != 0)
                        {
                            desc.SetSecondValue(1);
                        }
                        else
                        {
                            desc.SetSecondValue(0);
                        }
                        break;
                    }
                case TypeSmallInt:
                    {
                        len = message.BD();
                        desc.SetFirstValue(message.GetPosition());

                        if (len != 0)
                        {
                            desc.SetSecondValue(2);
                        }
                        else
                        {
                            desc.SetSecondValue(0);
                        }
                        break;
                    }
                case TypeInteger:
                    {
                        len = message.BD();
                        desc.SetFirstValue(message.GetPosition());

                        if (len != 0)
                        {
                            desc.SetSecondValue(4);
                        }
                        else
                        {
                            desc.SetSecondValue(0);
                        }
                        break;
                    }
                case TypeBigInt:
                    {
                        len = message.BD();
                        desc.SetFirstValue(message.GetPosition());

                        if (len != 0)
                        {
                            desc.SetSecondValue(8);
                        }
                        else
                        {
                            desc.SetSecondValue(0);
                        }
                        break;
                    }
                case TypeDecimal:
                    {
                        // Decimal, Real and Double read no leading byte here and take fixed widths
                        // of 16, 4 and 8 bytes.
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(16);
                        break;
                    }
                case TypeReal:
                    {
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(4);
                        break;
                    }
                case TypeDouble:
                    {
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(8);
                        break;
                    }
                case TypeChar:
                case TypeVarChar:
                case TypeNChar:
                case TypeNVarChar:
                case TypeString:
                case TypeNString:
                    {
                        // Decodes the length prefix that WriteLength writes. 0x00 to 0xF5 is the
                        // length itself, for example 0x0A means 10 bytes. 0xF6 and 0xF7 are
                        // followed by a longer length field. 0xFF leaves len at 0, and 0xF8 to
                        // 0xFE throw.
                        indicator = message.BD();
                        if (indicator == 0xFF)
                        {
                            desc.SetFirstValue(message.GetPosition());
                        }
                        else if (indicator == 0xF6)
                        {
                            len = message.BA();
                        }
                        else if (indicator == 0xF7)
                        {
                            len = message.Bn();
                        }
                        else if (indicator <= 0xF5)
                        {
                            len = indicator;
                        }
                        else
                        {
                            throw new System.Exception("Unexpected length indicator: " + indicator);
                        }

                        // Set again after the whole prefix is consumed, so FirstValue is the first
                        // data byte; for 0xFF this repeats the earlier call with the same
                        // position.
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(len);
                        break;
                    }
                case TypeText:
                case TypeBinText:
                    {
                        // LOB-style descriptor: a type code, then an options byte. If bit value 1
                        // of the options is set, the value is empty and no further fields follow.
                        // Otherwise the status, the two 64-bit lengths and locatorId are read only
                        // to move the stream forward, and len1 becomes the data length.
                        int lobTypeCode = ReadHelpers.ReadUInt16Stream(message);
                        int options = message.BD();
                        if ((options & 1) == 1)
                        {
                            desc.SetFirstValue(message.GetPosition());
                            desc.SetSecondValue(0);
                        }
                        else
                        {
                            int status = ReadHelpers.ReadSmallInt(message);
                            int charLength = (int)ReadHelpers.ReadInt64Stream(message);
                            int byteLength = (int)ReadHelpers.ReadInt64Stream(message);
                            byte[] locatorId = message.yA(8);
                            int len1 = ReadHelpers.ReadIndex(message);
                            desc.SetFirstValue(message.GetPosition());
                            desc.SetSecondValue(len1);
                        }
                        break;
                    }
                // Date, Time and Timestamp take 5, 4 and 9 bytes; 9 is the 5-byte date plus the
                // 4-byte time that ReadValue splits apart.
                case TypeDate:
                    {
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(5);
                        break;
                    }
                case TypeTime:
                    {
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(4);
                        break;
                    }
                case TypeTimestamp:
                    {
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(9);
                        break;
                    }
                case TypeBinary:
                case TypeVarBinary:
                case TypeGeometry:
                case TypePoint:
                    {
                        indicator = message.BD();
                        if (indicator == 0xFF)
                        {
                            desc.SetFirstValue(message.GetPosition());
                        }
                        else if (indicator == 0xF6)
                        {
                            len = message.BA();
                        }
                        else if (indicator == 0xF7)
                        {
                            len = message.Bn();
                        }
                        else if (indicator <= 0xF5)
                        {
                            len = indicator;
                        }
                        else
                        {
                            throw new System.Exception("Unexpected length indicator: " + indicator);
                        }

                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(len);
                        break;
                    }
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                    {
                        string errorMessage = "";
                        string tmpStr = "The data type '{0}' is not supported.";
                        object[] tmpargs = new object[1];
                        tmpargs[0] = (int)WhoCall;
                        throw ResourceLocalizer.CreateException(errorMessage, tmpStr, tmpargs);
                    }
                case TypeClob:
                case TypeNClob:
                case TypeBlob:
                    {
                        // Same descriptor as TEXT, but the byte length goes into ThirdValue and
                        // locatorId into SetData. hasMoreData is set when bit value 4 of the
                        // options is clear.
                        int lobTypeCode = ReadHelpers.ReadUInt16Stream(message);
                        int options = message.BD();
                        if ((options & 1) == 1)
                        {
                            desc.SetFirstValue(message.GetPosition());
                            desc.SetSecondValue(0);
                        }
                        else
                        {
                            int status = ReadHelpers.ReadSmallInt(message);
                            int charLength = (int)ReadHelpers.ReadInt64Stream(message);
                            int byteLength = (int)ReadHelpers.ReadInt64Stream(message);
                            byte[] locatorId = message.yA(8);
                            int len1 = ReadHelpers.ReadIndex(message);
                            desc.SetFirstValue(message.GetPosition());
                            desc.SetSecondValue(len1);
                            desc.SetThirdValue(byteLength);
                            desc.SetData(locatorId);
                            hasMoreData = (options & 4) != 4;
                        }
                        break;
                    }
                case TypeBoolean:
                    {
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(1);
                    }
                    break;
                case TypeBLocator:
                case TypeNLocator:
                    throw new System.Exception("no support type " + WhoCall);
                case TypeBString:
                    {
                        // A first byte of 0xFF means no data. Otherwise that byte and the next one
                        // form the two bytes passed to ReadUInt16At, which gives the length.
                        len = message.BD();
                        if (len == 0xFF)
                        {
                            desc.SetFirstValue(message.GetPosition());
                            desc.SetSecondValue(0);
                        }
                        else
                        {
                            byte[] lb = new byte[2];
                            lb[0] = (byte)len;
                            lb[1] = (byte)message.BD();
                            int length = ReadHelpers.ReadUInt16At(lb, 0);
                            desc.SetFirstValue(message.GetPosition());
                            desc.SetSecondValue(length);
                        }
                    }
                    break;
                case TypeDayDate:
                case TypeSecondTime:
                    {
                        // DayDate and SecondTime take 4 bytes, and LongDate and SecondDate take 8.
                        // These match WriteValue's offsets of 5 and 9, less the type byte.
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(4);
                    }
                    break;
                case TypeLongDate:
                case TypeSecondDate:
                    {
                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(8);
                        break;
                    }
                case TypeAlphanum:
                    {
                        indicator = message.BD();
                        if (indicator == 0xFF)
                        {
                            desc.SetFirstValue(message.GetPosition());
                        }
                        else if (indicator == 0xF6)
                        {
                            len = message.BA();
                        }
                        else if (indicator == 0xF7)
                        {
                            len = message.Bn();
                        }
                        else if (indicator <= 0xF5)
                        {
                            len = indicator;
                        }
                        else
                        {
                            throw new System.Exception("Unexpected length indicator: " + indicator);
                        }

                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(len);
                        break;
                    }
                case TypeShortText:
                    {
                        indicator = message.BD();
                        if (indicator == 0xFF)
                        {
                            desc.SetFirstValue(message.GetPosition());
                        }
                        else if (indicator == 0xF6)
                        {
                            len = message.BA();
                        }
                        else if (indicator == 0xF7)
                        {
                            len = message.Bn();
                        }
                        else if (indicator <= 0xF5)
                        {
                            len = indicator;
                        }
                        else
                        {
                            throw new System.Exception("Unexpected length indicator: " + indicator);
                        }

                        desc.SetFirstValue(message.GetPosition());
                        desc.SetSecondValue(len);
                        break;
                    }
                case TypeAbapStream:
                case TypeAbapStruct:
                case 50:
                    {
                        throw new System.Exception("no support type " + WhoCall);
                    }
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                case 54:
                case 56:
                case 65:
                case 66:
                case 71:
                case 72:
                case 73:
                case 76:
                case 77:
                case 78:
                case 79:
                case 80:
                    {
                        throw new System.Exception("no support type " + WhoCall);
                    }
            }
            // Moves to FirstValue + SecondValue, the end of this value's data, so the next
            // ReadElement call starts at the next value. Every case must set both values before
            // this point.
            message.Seek(desc.GetSecondValue() + desc.GetFirstValue());
            return hasMoreData;
        }
        /// <summary>
        /// Writes the type code and then the data, and tells column how many bytes the value took,
        /// type byte included. Each case's count must equal GetValueSize for the same input. CLOB
        /// and BLOB write a fixed header and hand their data to column.Assign instead of writing
        /// it.
        /// </summary>
        public static void WriteValue(int datatype, object nData, BsonWriter message, PacketCursor column)
        {
            // A null is written as the type code plus 0x80, one byte in total; for example a null
            // Integer becomes 0x83. SecondTime is left out and goes on to its own branch, which
            // writes its null value 86402.
            if (nData == null && datatype != TypeSecondTime)
            {
                message.ii(datatype + 0x80);
                column.SetOffset(1);
                return;
            }
            else if (nData is bool)
            {
                // A bool is changed to a short 1 or 0, so Boolean and TinyInt values reach
                // SetColumnvalue's short branch.
                nData = (bool)nData == true ? (short)1 : (short)0;
            }

            message.ii(datatype);

            // The fixed-width offsets are the type byte plus the data width: 2, 3, 5 and 9 for
            // TinyInt/Boolean, SmallInt, Integer and BigInt.
            if (TypeTinyInt == datatype
                || TypeBoolean == datatype)
            {
                SetColumnvalue(datatype, nData, message);
                column.SetOffset(2);
                return;
            }
            if (TypeSmallInt == datatype)
            {

                SetColumnvalue(datatype, nData, message);
                column.SetOffset(3);
                return;
            }
            if (TypeInteger == datatype)
            {

                SetColumnvalue(datatype, nData, message);
                column.SetOffset(5);
                return;
            }
            if (TypeBigInt == datatype)
            {

                SetColumnvalue(datatype, nData, message);
                column.SetOffset(9);
                return;
            }

            if (TypeDecimal == datatype)
            {
                // Convert.ToDecimal accepts numbers and numeric strings. The low long is written
                // first, then the high one, so the offset is 1 + 8 + 8 = 17.
                long[] ret = DecimalParts.SplitDecimal(Convert.ToDecimal(nData));
                WriteHelpers.WriteInt64(message, ret[0]);
                WriteHelpers.WriteInt64(message, ret[1]);
                column.SetOffset(17);
                return;
            }
            if (TypeReal == datatype)
            {
                SetColumnvalue(datatype, nData, message);
                column.SetOffset(5);
                return;
            }
            if (TypeDouble == datatype)
            {
                SetColumnvalue(datatype, nData, message);
                column.SetOffset(9);
                return;
            }

            if (
                TypeString == datatype
                || TypeNString == datatype
                || TypeNVarChar == datatype
                || TypeNChar == datatype
                || TypeChar == datatype
                || TypeVarChar == datatype)
            {
                // Example: "héllo" is 6 UTF-8 bytes with a 1-byte prefix, so the offset is 1 + 1 +
                // 6 = 8. The prefix is sized from Utf8Length before WriteString writes the same
                // number of bytes.
                string tmpValue = nData is string ? (string)nData : nData.ToString();
                int strLen = BsonConverter.Utf8Length(tmpValue);
                int hLen = SizeOfLength(strLen);
                WriteLength(strLen, message);
                column.SetOffset(1 + hLen + WriteString(message, tmpValue));
                return;
            }
            if (TypeBinary == datatype)
            {
                // The cast throws InvalidCastException if nData is not a byte[]. Example: 300
                // bytes need a 3-byte prefix, so the offset is 1 + 3 + 300 = 304.
                byte[] bytes = (byte[])nData;
                int strLen = bytes.Length;
                int hLen = SizeOfLength(strLen);
                WriteLength(strLen, message);
                message.yD(bytes);
                column.SetOffset(1 + hLen + strLen);
                return;
            }

            if (TypeClob == datatype
                || TypeNClob == datatype)
            {
                // The text is UTF-8 encoded into a buffer of exactly strLen bytes. message then
                // gets the header value 6, the byte length as Int32 and a 0 Int32, and
                // column.Assign receives 10 with the encoded bytes, matching GetValueSize's 10 +
                // Utf8Length.
                string tmpValue = nData is string ? (string)nData : nData.ToString();
                int strLen = BsonConverter.Utf8Length(tmpValue);
                PacketBuffer buffer = new PacketBuffer(new byte[strLen]);
                WriteString(buffer, tmpValue);
                int length = 2 + 4;
                message.ii(length);

                WriteHelpers.WriteInt32(message, strLen);
                WriteHelpers.WriteInt32(message, 0);
                column.Assign(10, buffer.GetBuffer());
                return;
            }
            if (TypeBlob == datatype)
            {
                // BLOB uses the same header as CLOB, with the raw byte array in place of the
                // encoded text.
                byte[] tmpvalue = (byte[])nData;
                int length = 2 + 4;
                message.ii(length);

                WriteHelpers.WriteInt32(message, tmpvalue.Length);
                WriteHelpers.WriteInt32(message, 0);
                column.Assign(10, tmpvalue);
                return;
            }
            if (TypeLongDate == datatype)
            {
                long num = LongDateNull;
                if (nData != null)
                {
                    // A value that is not a BsonTime throws InvalidCastException here; SecondDate
                    // and DayDate below cast the same way.
                    BsonTime tmpValue = (BsonTime)nData;
                    num = LongDate_FromCSharp(tmpValue);
                }

                message.iS(num);

                column.SetOffset(9);
                return;
            }
            if (TypeSecondDate == datatype)
            {
                long num = SecondDateNull;
                if (nData != null)
                {
                    BsonTime tmpValue = (BsonTime)nData;
                    num = SecondDate_FromCSharp(tmpValue);
                }

                message.iS(num);

                column.SetOffset(9);
                return;
            }
            if (TypeDayDate == datatype)
            {
                // 3652062 is the value IsNull treats as a null DayDate.
                int num = 3652062;
                if (nData != null)
                {
                    BsonTime tmpValue = (BsonTime)nData;
                    num = DayDate_FromCSharp(tmpValue);
                }

                message.ik(num);

                column.SetOffset(5);
                return;
            }
            if (TypeSecondTime == datatype)
            {
                // 86402 is the value IsNull treats as a null SecondTime. It is written when nData
                // is null, and also when nData is neither a BsonTime nor a TimeOfDay.
                int num = 86402;

                if (nData != null)
                {
                    if (nData is BsonTime)
                    {
                        BsonTime tmpValue = (BsonTime)nData;
                        num = Time_ToSecondTime(tmpValue);
                    }
                    else if (nData is TimeOfDay)
                    {
                        TimeOfDay qM = (TimeOfDay)nData;
                        num = Time_ToSecondTime(qM);
                    }
                }

                message.ik(num);

                column.SetOffset(5);
                return;
            }
            else
            {
                // Types with no write branch, such as VarBinary, Date, Time, Timestamp and Text,
                // end here.
                string errorMessage = null;
                string tmpStr = "The data type '{0}' is not supported.";
                object[] tmpargs = new object[1];
                tmpargs[0] = (int)datatype;
                throw ResourceLocalizer.CreateException(errorMessage, tmpStr, tmpargs);
            }
        }
        /// <summary>
        /// A string is first parsed to a number: double for Decimal, Real and Double, long for
        /// BigInt and int for the rest. The parse uses the current culture and throws
        /// FormatException on text that is not a number. The value is then written at the width its
        /// type needs.
        /// </summary>
        private static void SetColumnvalue(int datatype, object nData, BsonWriter message)
        {
            if (((nData is string)))
            {
                if (((TypeDecimal == datatype || TypeReal == datatype || TypeDouble == datatype)))
                {
                    nData = double.Parse(nData.ToString());
                }
                else if ((TypeBigInt == datatype))
                {
                    nData = long.Parse(nData.ToString());
                }
                else
                {
                    nData = int.Parse(nData.ToString());
                }
            }

            // Writing happens only when SqlExecutor.s accepts nData. Otherwise a BsonTime,
            // BsonRawValue or TimeOfDay throws, naming the value's .NET type.
            if (SqlExecutor.s(nData))
            {
                if ((TypeTinyInt == datatype
                    || TypeBoolean == datatype))
                {
                    if (nData is short)
                    {
                        message.ii((short)nData);
                    }
                    else if (nData is int)
                    {
                        message.ii((int)nData);
                    }
                    else if (nData is long)
                    {
                        message.ii((int)(long)nData);
                    }
                    else
                    {
                        // The final branches unbox to one exact type. A boxed value of any other
                        // type, such as sbyte here, throws InvalidCastException.
                        message.ii((byte)nData);
                    }
                    return;
                }
                if (TypeSmallInt == datatype)
                {
                    if (nData is byte)
                    {
                        // SmallInt accepts byte, int, long and short; int and long are cast to int
                        // before WriteInt16.
                        WriteHelpers.WriteInt16(message, (byte)nData);
                    }
                    else if (nData is int)
                    {
                        WriteHelpers.WriteInt16(message, (int)nData);
                    }
                    else if (nData is long)
                    {
                        WriteHelpers.WriteInt16(message, (int)(long)nData);
                    }
                    else
                    {
                        WriteHelpers.WriteInt16(message, (short)nData);
                    }

                    return;
                }
                if (TypeInteger == datatype)
                {
                    // Integer and BigInt widen smaller integer types before writing.
                    if (nData is byte)
                    {
                        WriteHelpers.WriteInt32(message, (int)(byte)nData);
                    }
                    else if (nData is short)
                    {
                        WriteHelpers.WriteInt32(message, (int)(short)nData);
                    }
                    else if (nData is long)
                    {
                        WriteHelpers.WriteInt32(message, (int)(long)nData);
                    }
                    else
                    {
                        WriteHelpers.WriteInt32(message, (int)nData);
                    }

                    return;
                }
                if (TypeBigInt == datatype)
                {
                    if (nData is byte)
                    {
                        WriteHelpers.WriteInt64(message, (long)(byte)nData);
                    }
                    else if (nData is short)
                    {
                        WriteHelpers.WriteInt64(message, (long)(short)nData);
                    }
                    else if (nData is int)
                    {
                        WriteHelpers.WriteInt64(message, (long)(int)nData);
                    }
                    else
                    {
                        WriteHelpers.WriteInt64(message, (long)nData);
                    }

                    return;
                }
                if (TypeDouble == datatype)
                {
                    // A float goes through its own call, and anything else must unbox as double.
                    if (nData is float)
                    {
                        message.yu((float)nData);
                    }
                    else
                    {
                        message.yu((double)nData);
                    }

                    return;
                }
                if (TypeReal == datatype)
                {
                    // A double is narrowed to float before it is written for Real.
                    if (nData is double)
                    {
                        message.yO((float)(double)nData);
                    }
                    else
                    {
                        message.yO((float)nData);
                    }

                    return;
                }
            }
            else if ((nData is BsonTime) || (nData is BsonRawValue) || (nData is TimeOfDay))
            {
                string errorMessage = null;
                string tmpStr = "The data type '{0}' is not supported.";
                object[] tmpargs = new object[1];
                tmpargs[0] = nData.GetType();
                throw ResourceLocalizer.CreateException(errorMessage, tmpStr, tmpargs);
            }
        }

        /// <summary>
        /// Returns, without writing anything, the byte count WriteValue would record for the same
        /// datatype and nData. Like WriteValue, it treats a null of any type but SecondTime as 1
        /// byte.
        /// </summary>
        public static int GetValueSize(int datatype, object nData, BsonWriter message)
        {
            // Every null takes 1 byte here, except SecondTime, for which WriteValue writes 5 bytes.
            if (nData == null && datatype != TypeSecondTime)
            {
                return 1;
            }

            if (TypeTinyInt == datatype || TypeBoolean == datatype)
            {
                return 2;
            }
            else if (TypeSmallInt == datatype)
            {
                return 3;
            }
            else if (TypeInteger == datatype)
            {
                return 5;
            }
            else if (TypeBigInt == datatype)
            {
                return 9;
            }
            else if (TypeDecimal == datatype)
            {
                return 17;
            }
            else if (TypeReal == datatype)
            {
                return 5;
            }
            else if (TypeDouble == datatype)
            {
                return 9;
            }
            else if (
                TypeString == datatype ||
                TypeNString == datatype ||
                TypeNVarChar == datatype ||
                TypeNChar == datatype ||
                TypeChar == datatype ||
                TypeVarChar == datatype)
            {
                string tmpValue = nData is string ? (string)nData : nData.ToString();
                int strLen = BsonConverter.Utf8Length(tmpValue);
                int hLen = SizeOfLength(strLen);
                // Example: "abc" gives 1 + 1 + 3 = 5, the same as WriteValue's offset.
                return 1 + hLen + BsonConverter.Utf8ByteCount(tmpValue);
            }
            else if (TypeBinary == datatype)
            {
                byte[] bytes = (byte[])nData;
                int strLen = bytes.Length;
                int hLen = SizeOfLength(strLen);
                return 1 + hLen + strLen;
            }
            else if (TypeClob == datatype || TypeNClob == datatype)
            {
                string tmpValue = nData is string ? (string)nData : nData.ToString();
                // Example: "abc" as CLOB gives 10 + 3 = 13.
                return 10 + Utf8Length(tmpValue);
            }
            else if (TypeBlob == datatype)
            {
                byte[] tmpvalue = (byte[])nData;
                return 10 + tmpvalue.Length;
            }
            else if (TypeLongDate == datatype)
            {
                return 9;
            }
            else if (TypeSecondDate == datatype)
            {
                return 9;
            }
            else if (TypeDayDate == datatype)
            {
                return 5;
            }
            else if (TypeSecondTime == datatype)
            {
                // Applies to a null SecondTime too, since WriteValue writes 86402 for it.
                return 5;
            }
            else
            {
                // Throws for the same types that WriteValue rejects, so a size is only returned
                // for values WriteValue can write.
                string errorMessage = null;
                string tmpStr = "The data type '{0}' is not supported.";
                object[] tmpargs = new object[1];
                tmpargs[0] = (int)datatype;
                throw ResourceLocalizer.CreateException(errorMessage, tmpStr, tmpargs);
            }
        }

        /// <summary>
        /// Writes a length prefix and UTF-8 bytes but no type code. It returns prefix size plus
        /// data size; for "abc" that is 1 + 3 = 4.
        /// </summary>
        public static int WriteStringValue(BsonWriter message, string value)
        {
            int j = Utf8Length(value);

            int i = SizeOfLength(j);

            WriteLength(j, message);
            return i + WriteString(message, value);
        }
        /// <summary>
        /// Three prefix forms, which ReadElement decodes: lengths up to 0xF5 (245) as the prefix
        /// itself, up to 0x7FFF behind 0xF6, and larger ones behind 0xF7.
        /// </summary>
        static void WriteLength(int length, BsonWriter message)
        {
            if ((length) <= 0xF5)
            {
                message.ii(length);
            }
            else if ((length) <= 0x7FFF)
            {
                message.ii(0xF6);
                message.iy(length);
            }
            else
            {
                message.ii(0xF7);
                message.ik(length);
            }
        }
        /// <summary>
        /// Sizes WriteLength's prefix: 245 gives 1, 246 gives 3, 40000 gives 5. WriteValue and
        /// GetValueSize rely on it agreeing with WriteLength's branches.
        /// </summary>
        public static int SizeOfLength(int length)
        {
            int hlength;
            if ((length) <= 0xF5)
            {
                hlength = 1;
            }
            else if ((length) <= 0x7FFF)
            {
                hlength = 3;
            }
            else
            {
                hlength = 5;
            }

            return hlength;
        }
        /// <summary>
        /// The stored value is seconds of the day plus 1. Example: 3601 gives 3600000 ms, which is
        /// 01:00:00 on UnixEpoch's date.
        /// </summary>
        static BsonTime SecondTime_ToCSharp(int nValue)
        {
            long nSeconds = (nValue - 1) * (long)1000;
            System.DateTime date = UnixEpoch.AddMilliseconds(nSeconds);

            BsonTime value = new BsonTime(date);

            return value;
        }
        /// <summary>
        /// Reverse of SecondTime_ToCSharp: hour * 3600 + minute * 60 + second + 1, so 01:00:00
        /// gives 3601.
        /// </summary>
        static int Time_ToSecondTime(TimeOfDay time)
        {
            long hour = time.jH();
            long minute = time.jj();
            long second = time.jO();
            int result = (int)(hour * 3600 + minute * 60 + second + 1);
            return result;
        }
        /// <summary>
        /// Takes the time of day from the milliseconds since UnixEpoch. Example: 1970-01-01
        /// 13:45:10 gives 49510000 ms, so hour 13, minute 45 and second 10, and 46800 + 2700 + 10 +
        /// 1 = 49511.
        /// </summary>
        static int Time_ToSecondTime(BsonTime value)
        {
            long millisecond = (value.AJ().Ticks - UnixEpoch.Ticks) / 10000;

            long hour = millisecond / 3600000 % 24;
            long minute = millisecond / 60000 % 60;
            long second = millisecond / 1000 % 60;

            int resultValue = (int)(hour * 3600 + minute * 60 + second + 1);

            // Before UnixEpoch the milliseconds are negative and every remainder is negative, so
            // the sum is too. Example: 1969-12-31 23:00:00 gives -3600000 ms, so -1 hour and a sum
            // of -3599; adding 86400 gives 82801, which equals 23 * 3600 + 1.
            if (resultValue < 1)
            {
                resultValue = (int)(resultValue + 86400);
            }
            else if (resultValue > 86401)
            {
                resultValue = (int)(resultValue - 86400);
            }
            return resultValue;
        }
        /// <summary>
        /// Removes the 1 and LongDateOffset, then turns ticks into milliseconds, so the
        /// sub-millisecond part is dropped. Example: 1 + LongDateOffset gives 0 ms, which is
        /// UnixEpoch.
        /// </summary>
        static BsonTime LongDate_ToCSharp(long value)
        {
            long milliseconds = (value - 1 - LongDateOffset) / 10000;

            if (milliseconds < MinMilliseconds)
                milliseconds = MinMilliseconds;

            System.DateTime date = UnixEpoch.AddMilliseconds(milliseconds);

            BsonTime resultValue = new BsonTime(date);
            return resultValue;
        }
        /// <summary>
        /// Ticks since UnixEpoch plus 1 plus LongDateOffset, so LongDate_ToCSharp returns the same
        /// instant to the millisecond.
        /// </summary>
        static long LongDate_FromCSharp(BsonTime value)
        {
            long tiks = value.AJ().Ticks - UnixEpoch.Ticks + 1 + LongDateOffset;
            long tmpValue = tiks;
            return tmpValue;
        }
        /// <summary>
        /// Removes the 1 and SecondDateOffset and scales seconds to milliseconds; 1 +
        /// SecondDateOffset gives UnixEpoch. There is no clamp here, unlike the LongDate and
        /// DayDate readers.
        /// </summary>
        static BsonTime SecondDate_ToCSharp(long value)
        {
            long timeTicks = (value - 1 - SecondDateOffset) * 1000;
            System.DateTime date = UnixEpoch.AddMilliseconds(timeTicks);

            BsonTime resultValue = new BsonTime(date);
            return resultValue;
        }
        static long SecondDate_FromCSharp(BsonTime value)
        {
            // Whole seconds since UnixEpoch plus 1 plus the shared offset. Integer division drops
            // the fraction of a second.
            long tiks = (value.AJ().Ticks - UnixEpoch.Ticks) / 10000000L + 1 + (SecondDateOffsetMillis / 1000);
            long tmpValue = tiks;
            return tmpValue;
        }
        /// <summary>
        /// Removes the 1 and 719164, and treats the rest as whole days from UnixEpoch. Example:
        /// 719165 gives UnixEpoch, and 719166 gives the next day.
        /// </summary>
        static BsonTime DayDate_ToCSharp(int value)
        {
            long millisecond = (value - 1 - 719164L) * 86400000L;
            if (millisecond < MinMilliseconds)
                millisecond = MinMilliseconds;
            System.DateTime date = UnixEpoch.AddMilliseconds(millisecond);
            BsonTime resultValue = new BsonTime(date);
            return resultValue;
        }
        static int DayDate_FromCSharp(BsonTime value)
        {
            // The division by ticks per day truncates toward zero. Example: 1970-01-02 15:00 is 1
            // day, so the result is 719166 and the time of day is dropped.
            long tiks = (value.AJ().Ticks - UnixEpoch.Ticks) / 864000000000L + 1 + 719164;
            int tmpValue = (int)tiks;
            return tmpValue;
        }
        /// <summary>
        /// Reports whether the value at nOffset holds its type's null marker. Most types check
        /// bytes after the leading byte, while integer, variable-length and LOB types check the
        /// leading byte itself. bParamNull also makes 0 count as null for the four date/time types
        /// that check it. Any type not listed throws.
        /// </summary>
        static bool IsNull(int nType, byte[] pV, int nOffset, bool bParamNull)
        {
            switch (nType)
            {
                case TypeNull:
                    return true;
                case TypeBoolean:
                    return pV[nOffset + 1] == 1;
                case TypeTinyInt:
                case TypeSmallInt:
                case TypeInteger:
                case TypeBigInt:
                    // For integer types a zero leading byte is null, which matches ReadElement
                    // giving such values a length of 0.
                    return pV[nOffset] == 0;
                case TypeReal:
                    return ValueReader.Q(pV, nOffset + 1) == -1;
                case TypeDouble:
                    return ValueReader.h(pV, nOffset + 1) == -1L;
                case TypeDecimal:
                    // Decimal is null only when the first 8 data bytes read 0 and the next 8 read
                    // DecimalNullHigh.
                    return ValueReader.h(pV, nOffset + 1) == 0L && ValueReader.h(pV, nOffset + 9) == DecimalNullHigh;
                case TypeDate:
                    return ValueReader.V(pV, nOffset + 1) == 32768;
                case TypeTime:
                    return ValueReader.K(pV, nOffset + 1) == 128;
                case TypeTimestamp:
                    return ValueReader.h(pV, nOffset + 1) == TimestampNull;
                case TypeDayDate:
                    {
                        int nValue = ValueReader.Q(pV, nOffset + 1);
                        // 3652062 is the same value WriteValue writes by default for DayDate.
                        return nValue == 3652062 || (bParamNull && nValue == 0);
                    }
                case TypeSecondTime:
                    {
                        int nValue = ValueReader.Q(pV, nOffset + 1);
                        return nValue == 86402 || (bParamNull && nValue == 0);
                    }
                case TypeSecondDate:
                    {
                        long nValue = ValueReader.h(pV, nOffset + 1);
                        return nValue == SecondDateNull || (bParamNull && nValue == 0L);
                    }
                case TypeLongDate:
                    {
                        long nValue = ValueReader.h(pV, nOffset + 1);
                        return nValue == LongDateNull || (bParamNull && nValue == 0L);
                    }
                case TypeChar:
                case TypeVarChar:
                case TypeNChar:
                case TypeNVarChar:
                case TypeBinary:
                case TypeVarBinary:
                case TypeString:
                case TypeNString:
                case TypeBString:
                case TypeShortText:
                case TypeAlphanum:
                case TypeGeometry:
                case TypePoint:
                    // Variable-length types are null when the leading byte is 255, the same 0xFF
                    // indicator ReadElement handles.
                    return ValueReader.K(pV, nOffset) == 255;
                case TypeClob:
                case TypeNClob:
                case TypeBlob:
                case TypeBLocator:
                case TypeNLocator:
                case TypeText:
                case TypeBinText:
                    // An nOffset of -1 is never null, and otherwise a leading byte of 1 means
                    // null.
                    return nOffset != -1 && pV[nOffset] == 1;
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                case TypeAbapStream:
                case TypeAbapStruct:
                case 50:
                case 54:
                case 56:
                case 65:
                case 66:
                case 71:
                case 72:
                case 73:
                case 76:
                case 77:
                case 78:
                case 79:
                case 80:
                    {
                        string errorMessage = "";
                        string tmpStr = "The data type '{0}' is not supported.";
                        object[] tmpargs = new object[1];
                        tmpargs[0] = (int)nType;
                        throw ResourceLocalizer.CreateException(errorMessage, tmpStr, tmpargs);
                    }
                // Every code not listed above also throws.
                default:
                    {
                        string errorMessage = "";
                        string tmpStr = "The data type '{0}' is not supported.";
                        object[] tmpargs = new object[1];
                        tmpargs[0] = (int)nType;
                        throw ResourceLocalizer.CreateException(errorMessage, tmpStr, tmpargs);
                    }
            }
        }
        #endregion
        /// <summary>
        /// Splits a decimal into the two longs WriteValue writes for TypeDecimal.
        /// </summary>
        internal static class DecimalParts
        {
            /// <summary>
            /// Only the top bit is set; SplitDecimal ORs it into the high long for negative values.
            /// </summary>
            private static long SignMask = -9223372036854775808L;
            public static long[] SplitDecimal(decimal dVal)
            {
                long num = 0L;
                long num2 = 0L;
                long num3 = 0L;
                // decimal.GetBits returns the low, middle and high 32 bits of the 96-bit integer
                // part, then a flags word holding the scale in bits 16 to 23 and the sign in bit
                // 31.
                int[] bits = decimal.GetBits(dVal);
                // The low 64 bits come from the first two words; the (uint) cast keeps the low
                // word from sign-extending.
                num2 = (long)(uint)bits[0];
                num2 |= (long)bits[1] << 32;
                num = (long)(uint)bits[2];
                // The scale is negated, so 1.5m, which has scale 1, gives -1.
                num3 = (long)(-(long)(bits[3] >> 16 & 255));
                long num4 = num3 + 6176L;
                // The negated scale plus 6176 sits from bit 49 up, above the high 32 bits of the
                // integer part. Example: 1.5m gives the low long 15 and the high long 6175 << 49.
                num |= num4 << 49;
                bool flag = false;
                // A negative flags word means the decimal is negative; the sign bit is then set in
                // the high long.
                flag = bits[3] < 0;
                if (flag)
                {
                    num |= DecimalParts.SignMask;
                }
                // The low long comes first, and WriteValue writes the two longs in that order.
                long[] result = new long[]
                {
                    num2,
                    num
                };
                return result;
            }
        }
    }
}
