/*
 * Encodes and decodes typed values for a binary format keyed by integer type codes. t writes a
 * value as a type code followed by its payload, or as type code plus 128 when the value is null,
 * and a(type, value, writer) returns the same size without writing anything. Variable-length
 * payloads share one length-prefix scheme: WriteLengthIndicator writes it, Y sizes it and b parses
 * it. Incoming cells go through a(type, buffer, ...), which asks IsNull first, then skips the
 * leading byte and converts the rest. b walks parameter metadata from a reader, and hand-written
 * UTF-8 helpers and epoch-based date conversions support all of these.
 */
namespace calleVik {
    using System;
    using System.Text;

        internal sealed class cFp {
            private static char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            /// <summary>
         /// 计算字符串的字节长度
         /// </summary>
         /// <param name="text"></param>
         /// <returns></returns>
            public static int U(string text) {
                // Counts the UTF-8 bytes WriteUtf8Char would emit, working per UTF-16 char: one
                // below 128, two below 2048, three otherwise, so "aé€" gives 1 + 2 + 3 = 6. t and
                // t(writer, text) write a length prefix from this count before the bytes, so it
                // must match what s writes.
                int count = 0;
                for (int index = 0; index < text.Length; index++) {
                    char ch = text[index];
                    if (ch < 128) {
                        count++;
                    }
                    else if (ch < 2048) {
                        count += 2;
                    }
                    else {
                        count += 3;
                    }
                }
                int result = count;
                return result;
            }

            /// <summary>
            /// Emits one UTF-16 char as one to three UTF-8 bytes through writer.VV and returns how
            /// many it emitted, which s sums. Each char is taken as a single 16-bit unit, so the
            /// three-byte branch covers every value from 2048 up.
            /// </summary>
            private static int WriteUtf8Char(char ch, cdl writer) {
                int written = 0;
                
                if (ch < 128)
                    // ASCII(7 bits): 0xxxxxxx
                {
                    writer.VV((byte)((byte)(ch & 0x7F)));
                    written++;
                }
                else if (ch < 2048)
                    // UTF-8(11 bits) 110xxxxx 10xxxxxx
                {
                    // Example for 'é' (0xE9): 0xE9 >> 6 & 0x1F is 3, and OR 0xC0 gives 0xC3; 0xE9
                    // & 0x3F is 0x29, and OR 0x80 gives 0xA9.
                    writer.VV((byte)((byte)(ch >> 6 & 0x1F | 0xC0)));
                    writer.VV((byte)((byte)(ch & 0x3F | 0x80)));
                    written += 2;
                }
                else
                    // UTF-8(16 bits) 1110xxxx 10xxxxxx 10xxxxxx
                {
                    // Example for '€' (0x20AC): the top four bits give 0xE2, bits 6 to 11 give
                    // 0x82 and the low six bits give 0xAC.
                    writer.VV((byte)((byte)(ch >> 12 & 0xF | 0xE0)));
                    writer.VV((byte)((byte)(ch >> 6 & 0x3F | 0x80)));
                    writer.VV((byte)((byte)(ch & 0x3F | 0x80)));
                    written += 3;
                }

                return written;
            }

            // 获取字符的字节长度
            public static int b(char ch) {
                // Uses the same thresholds as U and WriteUtf8Char. d sums this over a string, so U
                // and d always return equal totals.
                int count = 0;
                if (ch < 128) {
                    count++;
                }
                else
                {
                    if (ch < 2048) {
                        count += 2;
                    }
                    else {
                        count += 3;
                    }
                }

                int result = count;
                return result;
            }

            /// <summary>
            /// Writes text as UTF-8 one char at a time and returns the byte total. That total
            /// equals U(text) for the same string, which the callers that wrote a prefix from U
            /// depend on.
            /// </summary>
            public static int s(cdl writer, string text) {
                int written = 0;
                for (int index = 0; index < text.Length; index++) {
                    char ch = text[index];
                    written += WriteUtf8Char(ch, writer);
                }

                return written;
            }

            /// <summary>
         /// 取出字符串的字节长度
         /// </summary>
         /// <param name="text"></param>
         public static int d(string text) {
                int count = 0;
                for (int index = 0; index < text.Length; index++) {
                    char ch = text[index];
                    count += b(ch);
                }

                int result = count;
                return result;
            }

            /// <summary>
            /// The value passed to writer.Vy is text.Length, the UTF-16 char count, and writer.Ty
            /// then encodes the text with evy (UTF-8). The 2 added to Ty's result is what this
            /// method reports for that prefix. cFz uses it for option values of type 29.
            /// </summary>
            public static int Q(cdl writer, string text) {
                writer.Vy(text.Length);
                int written = 2 + writer.Ty(text, evy);
                int result = written;
                return result;
            }

            /// <summary>
            /// The char array can be sized to length because each decoded char uses at least one
            /// byte, and only the first charCount slots go into the string. A zero length returns
            /// an empty string without reading buffer.
            /// </summary>
            public static string g(byte[] buffer, int offset, int length) {
                if (length == 0) {
                    string empty = "";
                    return empty;
                }

                char[] chars = new char[length];
                int charCount = DecodeUtf8(buffer, offset, length, chars, 0, length);
                string result = new string(chars, 0, charCount);
            
                return result;
            }

            /// <summary>
            /// The loop is bounded by end, clamped to source.Length, and by charEnd, clamped to
            /// target.Length. Each pass fills one char from a one-, two- or three-byte sequence
            /// chosen by the lead byte's high bits, and the method returns the number of chars
            /// filled.
            /// </summary>
            private static int DecodeUtf8(byte[] source, int offset, int length, char[] target, int targetOffset, int maxChars) {
                int position = offset;
                int end = Math.Min(offset + length, source.Length);
                int charIndex = targetOffset;
                int charEnd = Math.Min(targetOffset + maxChars, target.Length);
                while (position < end && charIndex < charEnd) {
                    byte lead = source[position];
                    // 判断首字节
                    if ((lead & 0x80) == 0) {
                        target[charIndex] = (char)lead;
                        position++;
                    }
                    else if ((lead & 0xE0) == 0xC0) {
                        byte second = source[position + 1];
                        // Example: 0xC3 0xA9 gives (0x03 << 6) | 0x29 = 0xE9, which is 'é'.
                        target[charIndex] = (char)((lead & 0x1F) << 6 | second & 0x3F);
                        position += 2;
                    }
                    else if ((lead & 0xF0) == 0xE0) {
                        byte second = source[position + 1];
                        byte third = source[position + 2];
                        // Example: 0xE2 0x82 0xAC gives (2 << 12) | (2 << 6) | 0x2C = 0x20AC,
                        // which is '€'.
                        target[charIndex] = (char)((lead & 0xF) << 12 | (second & 0x3F) << 6 | third & 0x3F);
                        position += 3;
                    }

                    charIndex++;
                }

                int decoded = charIndex - targetOffset;
                return decoded;
            }

            /// <summary>
            /// Converts one cell starting at buffer[offset] into a .NET value. buffer[offset] is a
            /// leading byte that IsNull inspects for several types; after the null check, offset
            /// moves past it, so every converter below reads from the byte that follows. length is
            /// used only by the string, binary and lob branches. Type 0 always yields null, and
            /// zeroIsNull lets types 61 to 64 also treat a stored 0 as null.
            /// </summary>
            public static object a(int type, byte[] buffer, int offset, int length, bool zeroIsNull) {
                object value;
                byte[] bytes;
                // Type codes missing from IsNull's switch throw there, so the switch below only
                // ever meets codes that IsNull lists.
                if (IsNull(type, buffer, offset, zeroIsNull)) {
                    value = null;
                }
                else {
                    offset++;
                    value = null;
                    bytes = null;
                    switch (type) {
                        case 0:
                            break;
                        case 1:
                            value = cdx.s(buffer, offset);
                            break;
                        case 2:
                            int raw = cdx.m(buffer, offset);
                            // Reinterprets the unsigned 16-bit raw value as signed: 65535 becomes
                            // -1, and 32767 stays 32767.
                            value = (short)(raw > 0x7FFF ? raw - 65536 : raw);
                            break;
                        case 3:
                            value = cdx.b(buffer, offset);
                            break;
                        case 4:
                            value = cdx.p(buffer, offset);
                            break;
                        case 5:
                            // The low word comes first and the high word 8 bytes later, the same
                            // order in which t writes the two longs from Vu.F.
                            long low = cdx.p(buffer, offset);
                            long high = cdx.p(buffer, offset + 8);
                            value = cdx.Nv(low, high);
                            break;
                        case 6:
                            value = cdx.k(buffer, offset);
                            break;
                        case 7:
                            value = cdx.I(buffer, offset);
                            break;
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 29:
                        case 30:
                            value = g(buffer, offset, length);
                            break;
                        case 52:
                            value = g(buffer, offset, length);
                            break;

                        case 25:
                        case 26:
                        case 51:
                        case 53:
                            value = g(buffer, offset, length);
                            break;

                        case 27:
                            // The result is a new array of length bytes, filled by cMh.p from the
                            // position after the leading byte.
                            bytes = new byte[length];
                            cMh.p(buffer, offset, bytes, 0, length);
                            value = bytes;
                            break;
                        case 14:
                            int year = cdx.m(buffer, offset);
                            int month = cdx.s(buffer, offset + 2);
                            int day = cdx.m(buffer, offset + 3);
                            value = new gh(year, month, day);
                            break;
                        case 15:
                            int hour = cdx.s(buffer, offset);
                            int minute = cdx.s(buffer, offset + 1);
                            int millis = cdx.m(buffer, offset + 2);
                            value = new gh(0, 0, 0, hour, minute, millis);
                            break;
                        case 16:
                            // Type 16 is split into a 5-byte date part and a 4-byte time part,
                            // each copied to index 1 of a new array. Index 0 is left zero and
                            // takes the place of the leading byte, so the recursive calls with
                            // offset 0 go through IsNull and the offset++ step exactly as
                            // standalone types 14 and 15 do.
                            byte[] dateBytes = new byte[6];
                            byte[] timeBytes = new byte[5];
                            cMh.p(buffer, offset, dateBytes, 1, 5);
                            cMh.p(buffer, offset + 5, timeBytes, 1, 4);
                            gh datePart = (gh)a(14, dateBytes, 0, 0, zeroIsNull);
                            gh timePart = (gh)a(15, timeBytes, 0, 0, zeroIsNull);
                            // If only one part is non-null, that part is returned on its own; if
                            // both are null, the result is null.
                            if (!(datePart == null || timePart == null)) {
                                value = new gh(datePart.F(), datePart.l(), datePart.x(), timePart.tb(), timePart.ty(), timePart.tg(), timePart.ti());
                            }
                            else if (!(datePart == null)) {
                                value = datePart;
                            }
                            else if (!(timePart == null)) {
                                value = timePart;
                            }
                            else {
                                value = null;
                            }

                            break;
                        case 12:
                        case 13:
                            bytes = new byte[length];
                            cMh.p(buffer, offset, bytes, 0, length);
                            value = bytes;
                            break;
                        case 74:
                        case 75:
                        case 33:
                            bytes = new byte[length];
                            cMh.p(buffer, offset, bytes, 0, length);
                            value = bytes;
                            break;
                        case 17:
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                            throw cjw.H("", "The data type '{0}' is not supported.", new object[] { type });
                        case 28:
                            // Any nonzero value returned by cdx.s reads as true.
                            value = cdx.s(buffer, offset) == 0 ? false : true;
                            break;
                        case 31:
                        case 32:
                            throw new Exception("no support type " + type);


                        case 63:
                            int dayDate = cdx.b(buffer, offset);
                            value = DayDateToDateTime(dayDate);
                            break;
                        case 61:
                            long longDate = cdx.p(buffer, offset);
                            value = LongDateToDateTime(longDate);
                            break;
                        case 62:
                            long secondDate = cdx.p(buffer, offset);
                            value = SecondDateToDateTime(secondDate);
                            break;
                        case 64:
                            int secondTime = cdx.b(buffer, offset);
                            value = TimeFromSeconds(secondTime);
                            break;
                        case 55:
                            // Type 55 skips one more byte after the leading byte and shortens
                            // length by one to match.
                            value = g(buffer, offset + 1, length - 1);
                            break;
                        case 47:
                        case 48:
                        case 50:
                            throw new Exception("no support type " + type);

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
                            throw new Exception("no support type " + type);
                    }
                }

                return value;
            }

            /// <summary>
            /// Reads a parameter list. An indicator of 0 or 0xff means no parameters; any other
            /// value is followed by a count from cFx.Y. Each cjd is filled by b in order, and every
            /// b call ends with reader.yq before the next one begins.
            /// </summary>
            public static cjQ a(int type, cjF reader) {
                int count = 0;
                int indicator = reader.Gw();
                if (indicator != 0xff && indicator != 0) {
                    count = cFx.Y(reader);
                }

                cjd[] parameters = new cjd[count];
                for (int index = 0; index < count; index++) {
                    parameters[index] = new cjd();
                    b(type, reader, parameters[index]);
                }

                cjQ result = new cjQ(parameters);
                return result;
            }
            /// <summary>
         /// 重新计算对象结构！是针对参数使用的！
         /// </summary>
         /// <param name="type"></param>
         /// <param name="reader"></param>
         /// <param name="parameter"></param>
         /// <returns></returns>
            public static bool b(int type, cjF reader, cjd parameter) {
                // Records reader.Q() through parameter.I and a computed length through parameter.H
                // for one value of the given type. Fixed-width types use a hard-coded length,
                // variable-length types decode a length indicator, and lob types 25 to 27 and
                // 51/53 read extra header fields first. The result stays false except in the
                // branch for types 25 to 27.
                bool result = false;
                int length = 0;
                int indicator = 0;
                byte[] lengthBytes = null;
                switch (type) {
                    case 0:
                        break;
                    case 1:
                        // Types 1 to 4 record their width (1, 2, 4 or 8) when the indicator is
                        // nonzero, and 0 when it is zero.
                        indicator = reader.Gw();
                        parameter.I(reader.Q());
                        if (indicator != 0) {
                            parameter.H(1);
                        }
                        else {
                            parameter.H(0);
                        }

                        break;
                    case 2:
                        indicator = reader.Gw();
                        parameter.I(reader.Q());
                        if (indicator != 0) {
                            parameter.H(2);
                        }
                        else {
                            parameter.H(0);
                        }

                        break;
                    case 3:
                        indicator = reader.Gw();
                        parameter.I(reader.Q());
                        if (indicator != 0) {
                            parameter.H(4);
                        }
                        else {
                            parameter.H(0);
                        }

                        break;
                    case 4:
                        indicator = reader.Gw();
                        parameter.I(reader.Q());
                        if (indicator != 0) {
                            parameter.H(8);
                        }
                        else {
                            parameter.H(0);
                        }

                        break;
                    case 5:
                        parameter.I(reader.Q());
                        parameter.H(16);
                        break;
                    case 6:
                        parameter.I(reader.Q());
                        parameter.H(4);
                        break;
                    case 7:
                        parameter.I(reader.Q());
                        parameter.H(8);
                        break;

                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 29:
                    case 30:    
                        // An indicator up to 245 is the length itself, for example 10 gives length
                        // 10. 246 and 247 are followed by a longer length read with GT or GN, 255
                        // leaves the length at 0, and 248 to 254 throw. These are the values
                        // WriteLengthIndicator emits, including 0xf6 and 0xf7.
                        indicator = reader.Gw();
                        if (indicator == 0xff) {
                            parameter.I(reader.Q());
                        }
                        else if (indicator == 246) {
                            length = reader.GT();
                        }
                        else if (indicator == 247) {
                            length = reader.GN();
                        }
                        else if (indicator <= 245) {
                            length = indicator;
                        }
                        else {
                            throw new Exception("Unexpected length indicator: " + indicator);
                        }

                        parameter.I(reader.Q());
                        parameter.H(length);
                        break;

                    case 51:
                    case 53:
                        // If lobFlags has bit value 1 set, length 0 is recorded. Otherwise three
                        // values from cFx and 8 locator bytes are read before the chunk length
                        // from cFx.Y, and only the chunk length is kept for types 51/53.
                        int lobType = cFx.H(reader);
                        int lobFlags = (int)reader.Gw();
                        if ((int)(lobFlags & 1) == 1) {
                            parameter.I(reader.Q());
                            parameter.H(0);
                        }
                        else {
                            int lobInfo = cFx.n(reader);
                            int charLength = (int)cFx.U(reader);
                            int byteLength = (int)cFx.U(reader);
                            byte[] locatorId = reader.yh(8);
                            int chunkLength = cFx.Y(reader);
                            parameter.I(reader.Q());
                            parameter.H(chunkLength);
                        }

                        break;

                    case 14:
                        parameter.I(reader.Q());
                        parameter.H(5);
                        break;
                    case 15:
                        parameter.I(reader.Q());
                        parameter.H(4);
                        break;
                    case 16:
                        parameter.I(reader.Q());
                        parameter.H(9);
                        break;
                    case 12:
                    case 13:
                    case 74:
                    case 75:
                        indicator = reader.Gw();
                        if (indicator == 255) {
                            parameter.I(reader.Q());
                        }
                        else if (indicator == 246) {
                            length = reader.GT();
                        }
                        else if (indicator == 247) {
                            length = reader.GN();
                        }
                        else if (indicator <= 245) {
                            length = indicator;
                        }
                        else {
                            throw new Exception("Unexpected length indicator: " + indicator);
                        }

                        parameter.I(reader.Q());
                        parameter.H(length);
                        break;
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                        throw cjw.H("", "The data type '{0}' is not supported.", new object[] { type });
                    case 25:
                    case 26:
                    case 27:

                        // Same header layout as types 51/53, but these types also store
                        // blobByteLength through parameter.d and the 8 locator bytes through
                        // parameter.k.
                        int blobType = cFx.H(reader);
                        int blobFlags = reader.Gw();
                        if ((int)(blobFlags & 1) == 1) {
                            parameter.I(reader.Q());
                            parameter.H(0);
                        }
                        else {
                            int blobInfo = cFx.n(reader);
                            int blobCharLength = (int)cFx.U(reader);
                            int blobByteLength = (int)cFx.U(reader);
                            byte[] blobLocatorId = reader.yh(8);
                            // The start position is taken after the chunk length is read, as in
                            // case 51/53, so the stored start points at the chunk data.
                            int blobChunkLength = cFx.Y(reader);
                            parameter.I(reader.Q());
                            parameter.H(blobChunkLength);
                            parameter.d(blobByteLength);
                            parameter.k(blobLocatorId);
                            // True only when flag bits 1 and 4 are both clear: flags 2 give true
                            // and flags 6 give false. Flags with bit 1 set never reach this line.
                            result = (int)(blobFlags & 4) != 4;
                        }

                        break;
                    case 28:
                        parameter.I(reader.Q());
                        parameter.H(1);
                        break;
                    case 31:
                    case 32:
                        throw new Exception("no support type " + type);
                    case 33:
                        // For type 33, 255 records length 0. Any other indicator, together with
                        // the next value from reader.Gw, forms a 2-byte array that cFx.Q turns
                        // into the length.
                        indicator = reader.Gw();
                        if (indicator == 255) {
                            parameter.I(reader.Q());
                            parameter.H(0);
                        }
                        else {
                            lengthBytes = new byte[2];
                            lengthBytes[0] = (byte)indicator;
                            lengthBytes[1] = (byte)reader.Gw();
                            length = cFx.Q(lengthBytes, 0);
                            parameter.I(reader.Q());
                            parameter.H(length);
                        }

                        break;

                    case 63:
                    case 64:
                        parameter.I(reader.Q());
                        parameter.H(4);
                        break;
                    case 61:
                    case 62:
                        parameter.I(reader.Q());
                        parameter.H(8);
                        break;
                    case 55:

                        indicator = reader.Gw();
                        if (indicator == 255) {
                            parameter.I(reader.Q());
                        }
                        else if (indicator == 246) {
                            length = reader.GT();
                        }
                        else if (indicator == 247) {
                            length = reader.GN();
                        }
                        else if (indicator <= 245) {
                            length = indicator;
                        }
                        else {
                            throw new Exception("Unexpected length indicator: " + indicator);
                        }

                        parameter.I(reader.Q());
                        parameter.H(length);
                        break;
                    case 52:
                        indicator = reader.Gw();
                        if (indicator == 255) {
                            parameter.I(reader.Q());
                        }
                        else if (indicator == 246) {
                            length = reader.GT();
                        }
                        else if (indicator == 247) {
                            length = reader.GN();
                        }
                        else if (indicator <= 245) {
                            length = indicator;
                        }
                        else {
                            throw new Exception("Unexpected length indicator: " + indicator);
                        }

                        parameter.I(reader.Q());
                        parameter.H(length);
                        break;
                    case 47:
                    case 48:
                    case 50:
                        throw new Exception("no support type " + type);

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
                        throw new Exception("no support type " + type);
                }

                // Every branch that does not throw ends here, including type 0, which sets nothing
                // on parameter. reader.yq receives the sum of parameter.Q() and parameter.R().
                reader.yq(parameter.Q() + parameter.R());
                return result;
            }

            /// <summary>
            /// Writes one typed value and returns the size it reports. A null value becomes a
            /// single code, type + 128 (a null of type 3 writes 131), with no payload; otherwise
            /// the type code comes first and the payload follows. These sizes must stay equal to
            /// what a(type, value, writer) returns. An unlisted type throws after its type code has
            /// already been passed to writer.VV.
            /// </summary>
            public static int t(int type, object value, cdl writer) {
                int size;
                if (null == value) {
                    writer.VV(type + 128);
                    size = 1;
                }
                else {
                    writer.VV(type);
                    // Each size here is 1 for the type code plus a fixed payload width, giving 2,
                    // 3, 5, 9, 17, 5 and 9 for types 1 to 7.
                    if (1 == type) {
                        writer.VV((short)value);
                        size = 2;
                    }
                    else if (2 == type) {
                        cFV.J(writer, (short)value);
                        size = 3;
                    }
                    else if (3 == type) {
                        cFV.U(writer, (int)value);
                        size = 5;
                    }
                    else if (4 == type) {
                        cFV.g(writer, (long)value);
                        size = 9;
                    }
                    else if (5 == type) {
                        // Vu.F splits the decimal into a low and a high long, written low first;
                        // 17 is the type code plus two 8-byte longs.
                        long[] parts = Vu.F(Convert.ToDecimal(value));
                        cFV.g(writer, parts[0]);
                        cFV.g(writer, parts[1]);
                        size = 17;
                    }
                    else if (6 == type) {
                        writer.yu((float)value);
                        size = 5;
                    }
                    else if (7 == type) {
                        writer.yS((double)value);
                        size = 9;
                    }
                    else if (29 == type || 30 == type || 11 == type || 10 == type || 8 == type || 9 == type) {
                        // Non-string values are written through ToString(). length is the UTF-8
                        // byte count from U, so the prefix matches the bytes s then writes. "abc"
                        // gives length 3, a 1-byte prefix and size 1 + 1 + 3 = 5, while a 300-byte
                        // string gets a 3-byte prefix.
                        string text = value is string ? (string)value : value.ToString();
                        int length = U(text);
                        int prefixSize = Y(length);
                        WriteLengthIndicator(length, writer);
                        size = 1 + prefixSize + s(writer, text);
                    }
                    else if (12 == type) {
                        // 二进制数据
                        byte[] data = (byte[])value;
                        int length = data.Length;
                        int prefixSize = Y(length);
                        WriteLengthIndicator(length, writer);
                        writer.yr(data);
                        size = 1 + prefixSize + length;
                    }
                    else if (61 == type) {
                        // LONGDATE 8字节类型
                        long longDate = LongDateNull;
                        if (value != null) {
                            gh dateTime = (gh)value;
                            longDate = DateTimeToLongDate(dateTime);
                        }

                        writer.Ve(longDate);
                        size = 9;
                    }
                    else if (62 == type) {
                        long secondDate = SecondDateNull;
                        if (value != null) {
                            gh dateTime = (gh)value;
                            secondDate = DateTimeToSecondDate(dateTime);
                        }

                        writer.Ve(secondDate);
                        size = 9;
                    }
                    else if (63 == type) {
                        int dayDate = 3652062;
                        if (value != null) {
                            gh dateTime = (gh)value;
                            dayDate = DateTimeToDayDate(dateTime);
                        }

                        writer.Vc(dayDate);
                        size = 5;
                    }
                    else if (64 == type) {
                        // A value that is neither gh nor SM keeps 86402, which IsNull reads back
                        // as null for type 64.
                        int secondTime = 86402;
                        if (value is gh) {
                            gh dateTime = (gh)value;
                            secondTime = SecondsFromDateTime(dateTime);
                        }
                        else if (value is SM) {
                            SM time = (SM)value;
                            secondTime = SecondsFromTime(time);
                        }

                        writer.Vc(secondTime);
                        size = 5;
                    }
                    else {
                        throw cjw.H((string)null, "The data type '{0}' is not supported.", new object[] { type });
                    }
                }

                return size;
            }

            /// <summary>
            /// Returns the size t would report for the same input, without writing; writer is not
            /// used. String sizes come from d, which totals the same bytes as U, so any change to a
            /// branch of t needs the same change here.
            /// </summary>
            public static int a(int type, object value, cdl writer) {
                int size;
                if (null == value) {
                    size = 1;
                }
                else if (1 == type) {
                    size = 2;
                }
                else if (2 == type) {
                    size = 3;
                }
                else if (3 == type) {
                    size = 5;
                }
                else if (4 == type) {
                    size = 9;
                }
                else if (5 == type) {
                    size = 17;
                }
                else if (6 == type) {
                    size = 5;
                }
                else if (7 == type) {
                    size = 9;
                }
                else if (29 == type || 30 == type || 11 == type || 10 == type || 8 == type || 9 == type) {
                    string text = value is string ? (string)value : value.ToString();
                    int length = U(text);
                    int prefixSize = Y(length);
                    size = 1 + prefixSize + d(text);
                }
                else if (12 == type) {
                    byte[] data = (byte[])value;
                    int length = data.Length;
                    int prefixSize = Y(length);
                    size = 1 + prefixSize + length;
                }
                else if (61 == type) {
                    size = 9;
                }
                else if (62 == type) {
                    size = 9;
                }
                else if (63 == type) {
                    size = 5;
                }
                else if (64 == type) {
                    size = 5;
                }
                else {
                    throw cjw.H((string)null, "The data type '{0}' is not supported.", new object[] { type });
                }

                return size;
            }

            /// <summary>
            /// Writes a length-prefixed UTF-8 string with no type code and returns the prefix size
            /// plus the encoded bytes, so "abc" gives 1 + 3 = 4.
            /// </summary>
            public static int t(cdl writer, string text) {
                int length = U(text);
                int prefixSize = Y(length);
                WriteLengthIndicator(length, writer);
                int size = prefixSize + s(writer, text);
                return size;
            }

            /// <summary>
            /// A length up to 245 is written as the indicator itself. Up to 32767, the marker 0xf6
            /// comes before the length passed to writer.Vy, and larger lengths use 0xf7 with
            /// writer.Vc. Y must return each branch's prefix size (1, 3 or 5), and b reads 246 and
            /// 247 back with GT and GN.
            /// </summary>
            private static void WriteLengthIndicator(int length, cdl writer) {
                if (length <= 245) {
                    writer.VV(length);
                }
                else if (length <= 32767) {
                    writer.VV(0xf6);
                    writer.Vy(length);
                }
                else {
                    writer.VV(0xf7);
                    writer.Vc(length);
                }
            }
            /// <summary>
         /// 格式化字符串长度，用于计算字段长度的！
         /// </summary>
         /// <param name="length"></param>
         public static int Y(int length) {
                byte prefixSize;
                // Example: 245 gives 1, 246 gives 3 and 40000 gives 5. The thresholds must match
                // WriteLengthIndicator.
                if (length <= 245) {
                    prefixSize = 1;
                }
                else if (length <= 32767) {
                    prefixSize = 3;
                }
                else {
                    prefixSize = 5;
                }

                int result = prefixSize;
                return result;
            }

            /// <summary>
         /// 完成读取MUi对象数据
         /// </summary>
         /// <param name="source"></param>
         public static byte[] Q(MUi source) {
                // Drains source in 1024-element chunks, passing each positive count from source.x
                // to output.k, and stops at the first count of zero or less. The returned array
                // comes from output.J().
                @in output = new @in();
                byte[] chunk = new byte[1024];
                int read = 0;
                while ((read = source.x(chunk, 0, chunk.Length)) > 0) {
                    output.k(chunk, 0, read);
                }

                byte[] result = output.J();
                return result;
            }

            private static gh TimeFromSeconds(int seconds) {
                // The stored value is one more than the seconds since midnight: 3601 gives 3600000
                // ms after Epoch, which is 01:00 on 1970-01-01 local time. SecondsFromTime and
                // SecondsFromDateTime add the 1 back.
                long millis = (seconds - 1) * 1000L;
                DateTime dateTime = Epoch.AddMilliseconds((double)millis);
                gh result = new gh(dateTime);
                return result;
            }

            private static int SecondsFromTime(SM time) {
                long hours = time.jy();
                long minutes = time.jG();
                long seconds = time.jc();
                // Example: 01:00:00 gives 3600 + 0 + 0 + 1 = 3601.
                int result = (int)(hours * 3600L + minutes * 60L + seconds + 1L);
                return result;
            }

            private static int SecondsFromDateTime(gh dateTime) {
                // Keeps only the time of day, splitting the milliseconds since Epoch into hours
                // mod 24, minutes and seconds. Before Epoch the remainders are negative: 23:00 on
                // 1969-12-31 gives -3600 + 1 = -3599, and the wrap turns that into 82801, the
                // value 23:00 gets on 1970-01-01.
                long millis = (dateTime.tS().Ticks - Epoch.Ticks) / 10000;
                long hours = (millis / 1000 / 3600) % 24L;
                long minutes = (millis / 1000 / 60) % 60L;
                long seconds = (millis / 1000) % 60L;
                int total = (int)(hours * 3600L + minutes * 60L + seconds + 1L);
                if (total < 1) {
                    total += 86400;
                }
                else if (total > 86401) {
                    total -= 86400;
                }

                int result = total;
                return result;
            }

            private static gh LongDateToDateTime(long longDate) {
                // Reverses DateTimeToLongDate: subtracting 1 and LongDateOffset leaves ticks since
                // Epoch, and dividing by 10000 gives milliseconds. So LongDateOffset + 1 decodes
                // to Epoch, and ticks below one millisecond are dropped. Values below the fixed
                // minimum are raised to it before AddMilliseconds.
                long millis = (longDate - 1 - LongDateOffset) / 10000L;
                if (millis < -62135596800000L) {
                    millis = -62135596800000L;
                }

                DateTime dateTime = Epoch.AddMilliseconds((double)millis);
                gh result = new gh(dateTime);
                return result;
            }

            private static long DateTimeToLongDate(gh dateTime) {
                // Example: Epoch itself gives 0 + 1 + LongDateOffset, and each millisecond after
                // it adds 10000.
                long longDate = (dateTime.tS().Ticks - Epoch.Ticks) + 1L + LongDateOffset;
                long result = longDate;
                return result;
            }

            private static gh SecondDateToDateTime(long secondDate) {
                // Reverses DateTimeToSecondDate: SecondDateOffsetSeconds + 1 decodes to Epoch, and
                // each unit above it is one second.
                long millis = (secondDate - 1L - SecondDateOffsetSeconds) * 1000L;
                DateTime dateTime = Epoch.AddMilliseconds((double)millis);
                gh result = new gh(dateTime);
                return result;
            }

            private static long DateTimeToSecondDate(gh dateTime) {
                // This divides ticks by 10000000 to get seconds, the same scale the decoder uses.
                long secondDate = (dateTime.tS().Ticks - Epoch.Ticks) / 10000000L + 1L + SecondDateOffsetMillis / 1000L;
                // SecondDateOffsetMillis / 1000 equals SecondDateOffsetSeconds, so both directions
                // use the same offset.
                long result = secondDate;
                return result;
            }

            private static gh DayDateToDateTime(int dayDate) {
                // Day 719165 lands on Epoch, and 719166 gives 86400000 ms, which is 1970-01-02
                // local. The same lower limit as in LongDateToDateTime applies.
                long millis = (dayDate - 1 - 719164) * 86400000L;
                if (millis < -62135596800000L) {
                    millis = -62135596800000L;
                }

                DateTime dateTime = Epoch.AddMilliseconds((double)millis);
                gh result = new gh(dateTime);
                return result;
            }

            private static int DateTimeToDayDate(gh dateTime) {
                // 864000000000 is the number of ticks in a day (10^7 per second times 86400), so
                // Epoch maps to 719165, which DayDateToDateTime reverses.
                long dayDate = (dateTime.tS().Ticks - Epoch.Ticks) / 864000000000L + 1L + 719164L;
                int result = (int)dayDate;
                return result;
            }

            private static bool IsNull(int type, byte[] buffer, int offset, bool zeroIsNull) {
                // Types 1 to 4 test the leading byte for 0, string and binary types test it for
                // 0xff, and lob types test it for 1. Types 5 to 7, 14 to 16 and 61 to 64 compare
                // the value after it with a sentinel. Unsupported or unknown codes throw here,
                // before a converts anything.
                switch (type) {
                    case 0:
                        return true;
                    case 28:
                        return buffer[offset + 1] == 1;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        return buffer[offset] == 0;
                    case 6:
                        return cdx.b(buffer, offset + 1) == -1;
                    case 7:
                        return cdx.p(buffer, offset + 1) == -1;
                    case 5:
                        return cdx.p(buffer, offset + 1) == 0 && cdx.p(buffer, offset + 9) == DecimalNullHigh;
                    case 14:
                        return cdx.m(buffer, offset + 1) == 0x8000;
                    case 15:
                        return cdx.s(buffer, offset + 1) == 0x80;
                    case 16:
                        return cdx.p(buffer, offset + 1) == TimestampNull;
                    case 63: {
                            // With zeroIsNull, a stored 0 counts as null as well as the sentinel;
                            // the same holds for types 64, 62 and 61.
                            int dayDate = cdx.b(buffer, offset + 1);
                            if (dayDate == 3652062 || (zeroIsNull && dayDate == 0)) {
                                return true;
                            }
                            else {
                                return false;
                            }
                        }
                    case 64: {
                            int secondTime = cdx.b(buffer, offset + 1);
                            if (secondTime == 86402 || (zeroIsNull && secondTime == 0)) {
                                return true;
                            }
                            else {
                                return false;
                            }
                        }
                    case 62: {
                            long secondDate = cdx.p(buffer, offset + 1);
                            if (secondDate == SecondDateNull || (zeroIsNull && secondDate == 0)) {
                                return true;
                            }
                            else {
                                return false;
                            }
                        }
                    case 61: {
                            long longDate = cdx.p(buffer, offset + 1);
                            if (longDate == LongDateNull || (zeroIsNull && longDate == 0)) {
                                return true;
                            }
                            else {
                                return false;
                            }
                        }

                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 29:
                    case 30:
                    case 33:
                    case 52:
                    case 55:
                    case 74:
                    case 75:
                        // 0xff is the same indicator b takes as the null case when reading
                        // lengths.
                        return cdx.s(buffer, offset) == 0xff;

                    case 25:
                    case 26:
                    case 27:
                    case 31:
                    case 32:
                    case 51:
                    case 53:
                        // 1 is the flag bit that b checks before deciding whether a lob header
                        // follows.
                        return buffer[offset] == 1;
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
                    case 47:
                    case 48:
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
                        throw cjw.H("", "The data type '{0}' is not supported.", new object[] { type });
                    default: {
                            throw cjw.H("", "The data type '{0}' is not supported.", new object[] { type });
                        }
                }
            }

            /// <summary>
            /// Every member is static, and the private constructor stops instances from being
            /// created.
            /// </summary>
            private cFp() {
            }

            public static readonly System.Text.Encoding evw = System.Text.Encoding.ASCII;
            public static readonly System.Text.Encoding evx = System.Text.Encoding.Unicode;
            public static readonly System.Text.Encoding evy = System.Text.Encoding.UTF8;
            /// <summary>
            /// Epoch uses DateTimeKind.Local, so every conversion here counts from local midnight
            /// on 1970-01-01 rather than from UTC.
            /// </summary>
            private static DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

            private static long LongDateOffset = 621357696000000000L;
            private static long SecondDateOffsetMillis = 62135769600000L;
            private static long SecondDateOffsetSeconds = 62135769600L;
            
            /// <summary>
            /// The *Null values are the sentinels IsNull compares against for types 61 and 62, and
            /// the initial values t holds before conversion.
            /// </summary>
            private static long LongDateNull = 3155380704000000001L;
            private static long SecondDateNull = 315538070401L;
            
            /// <summary>
            /// Used only by IsNull, for type 5 and type 16.
            /// </summary>
            private static long DecimalNullHigh = 8070450532247928832L;
            private static long TimestampNull = 16777217L;

            /// <summary>
            /// DOTNET extension.
            /// </summary>
            internal static class Vu {
                private static long SignBit = unchecked((long)0x8000000000000000L);
                /// <summary>
                /// Packs a decimal into two longs using decimal.GetBits. low holds the lower 64
                /// bits of the 96-bit integer; high holds the upper 32 bits, the negated scale plus
                /// 6176 shifted to bit 49, and bit 63 when the value is negative. Example: 1.5m has
                /// integer 15 and scale 1, so low = 15 and high = 6175 &lt;&lt; 49.
                /// </summary>
                public static long[] F(decimal value) {
                    long high = 0;
                    long low = 0;
                    long exponent = 0;
                    int[] bits = decimal.GetBits(value);
                    low = (uint)bits[0];
                    low |= ((long)bits[1] << 32);
                    high = (uint)bits[2];
                    exponent = -((bits[3] >> 16) & 255);
                    long biasedExponent = exponent + 6176;
                    high |= biasedExponent << 49;
                    bool negative = false;
                    negative = bits[3] < 0; //is value negative
                    long[] result;
                    if (negative) {
                        high |= Vu.SignBit;
                    }

                    long[] parts = new long[2];
                    parts[0] = low;
                    parts[1] = high;
                    result = parts;
                    return result;
                }
            }
        }
}
