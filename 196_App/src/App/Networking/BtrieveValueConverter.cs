/*
 * Turns one value into a fixed-length byte array laid out by a numeric type code, a byte length, a
 * decimal scale and a flag word. ConvertToBytes picks a branch by type code and writes through a
 * ByteStreamWriter. It then copies what was written into a zero-filled array of the requested
 * length. The private Write* helpers build the scaled packed-decimal and digit-string layouts. The
 * public Parse* helpers turn text into numbers: they return zero when ConnectionKeys.SJ accepts
 * the text, and fall back to ConnectionKeys helpers when the framework parse throws.
 */
namespace App.Networking
{
    using System;

    internal sealed class BtrieveValueConverter
    {
        /// <summary>
        /// Except for the raw-byte branch, the value is read through ToString(), so numbers, dates
        /// and strings can all be passed as text. Any failure inside the conversion surfaces as one
        /// exception naming the value.
        /// </summary>
        public static byte[] ConvertToBytes(object value, int type, int length, int scale, int flags)
        {
            if (value == null)
            {
                // A null value yields length zero bytes without looking at the type code, so even
                // an unlisted type code succeeds for null.
                return new byte[length];
            }

            // Zero-filled, so any bytes past what the writer produced stay zero.
            byte[] result = new byte[length];
            ByteStreamWriter writer = new ByteStreamWriter();
            try
            {
                // A type code not listed below writes nothing to the writer.
                switch (type)
                {
                    case 21:
                        // Raw bytes are written as they are; a value that isn't a byte[] throws
                        // InvalidCastException, which the catch below turns into the conversion
                        // error.
                        writer.WriteBytes((byte[])value);
                        break;
                    case 1:
                    case 14:
                        // Only widths 1, 2, 4 and 8 write anything; any other length falls through
                        // with nothing written for this value.
                        if (length == 1)
                        {
                            writer.WriteByte(ParseInt(value.ToString()));
                        }
                        else if (length == 2)
                        {
                            writer.WriteInt16(ParseInt(value.ToString()));
                        }
                        else if (length == 4)
                        {
                            writer.WriteInt32(ParseInt(value.ToString()));
                        }
                        else if (length == 8)
                        {
                            // Only the 8-byte width parses the text as long, so values outside int
                            // range need length 8.
                            writer.WriteInt64(ParseLong(value.ToString()));
                        }
                        break;
                    case 2:
                    case 9:
                        // Length 4 writes single precision and length 8 double precision; other
                        // lengths write nothing.
                        if (length == 4)
                        {
                            writer.WriteSingle(ParseFloat(value.ToString()));
                        }
                        else if (length == 8)
                        {
                            writer.WriteDouble(ParseDouble(value.ToString()));
                        }
                        break;
                    case 0:
                        // When bit 4096 is set in flags, the field is written as length zero bytes
                        // and the value is ignored.
                        if ((flags & 4096) > 0)
                        {
                            writer.WriteBytes(new byte[length]);
                        }
                        else
                        {
                            writer.WritePaddedAscii(value.ToString(), length);
                        }
                        break;
                    case 11:
                    case 27:
                        // Unlike the case-0 branch, these codes write the text without padding it
                        // to length.
                        writer.WriteAscii(value.ToString());
                        break;
                    case 25:
                        // The pad width passed is length / 2 with integer division, e.g. length 20
                        // gives 10 and length 21 also gives 10.
                        writer.WritePaddedUnicode(value.ToString(), length / 2);
                        break;
                    case 26:
                        writer.WriteUnicode(value.ToString());
                        break;
                    case 7:
                    case 16:
                        // Writes a single byte, 1 or 0, chosen by the result of ConnectionKeys.Z
                        // on the text.
                        writer.WriteByte(ConnectionKeys.Z(value.ToString(), false) ? 1 : 0);
                        break;
                    case 4:
                        {
                            // The text is parsed with the pattern HH:mm:ss.fff, then four single
                            // bytes are written in the order of the calls below; reordering them
                            // changes the stored layout.
                            DateValue time = DateValue.T(value.ToString(), "HH:mm:ss.fff");
                            writer.WriteByte(time.im());
                            writer.WriteByte(time.iR());
                            writer.WriteByte(time.@in());
                            writer.WriteByte(time.iC());
                        }
                        break;
                    case 3:
                        {
                            // Parsed with yyyy-MM-dd, then two single-byte writes followed by one
                            // 16-bit write.
                            DateValue date = DateValue.T(value.ToString(), "yyyy-MM-dd");
                            writer.WriteByte(date.Q());
                            writer.WriteByte(date.h());
                            writer.WriteInt16(date.p());
                        }
                        break;
                    case 20:
                        {
                            DateValue timestamp = DateValue.h(value.ToString(), true);
                            writer.WriteInt64(timestamp.b());
                        }
                        break;
                    case 30:
                        // Ignores the value entirely and writes length zero bytes.
                        writer.WriteBytes(new byte[length]);
                        break;
                    case 5:
                        WritePackedDecimal(writer, value, length, scale);
                        break;
                    case 6:
                        // Same packing as the case above, but with scale fixed at 2 regardless of
                        // the scale argument, e.g. 3.5 becomes 350.
                        WritePackedDecimal(writer, value, length, 2);
                        break;
                    case 19:
                        // Stores the value times 10000 as a 64-bit integer; the long cast
                        // truncates toward zero, so 1.23456 becomes 12345 and -1.23456 becomes
                        // -12345.
                        writer.WriteInt64((long)((decimal)double.Parse(value.ToString()) * 10000m));
                        break;
                    case 8:
                        WriteNumeric(writer, value, length, scale);
                        break;
                    case 18:
                        WriteNumericSa(writer, value, length, scale);
                        break;
                    case 28:
                        WriteNumericLeadingByte(writer, value, length, scale);
                        break;
                    case 29:
                        WriteNumericLeadingSeparate(writer, value, length, scale);
                        break;
                    case 31:
                        WriteNumericTrailingByte(writer, value, length, scale);
                        break;
                    case 17:
                        WriteNumericTrailingSeparate(writer, value, length, scale);
                        break;
                }
                // Copies the writer's whole buffer into the fixed-size result starting at offset
                // 0.
                ArrayCopier.V(writer.GetBuffer(), 0, result, 0, writer.GetBuffer().Length);
            }
            catch (Exception)
            {
                // Every exception from parsing, casting or writing is replaced by this one, so
                // callers see the value text and the target name Binary but not the original
                // cause.
                throw BtrieveErrorCatalog.CreateException("Btrieve", "Can't convert value '{0}' to '{1}'.", new object[] { value.ToString(), "Binary" });
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when ConnectionKeys.SJ accepts the text, before any parse is tried. Otherwise
        /// it tries int.Parse, and if that throws it returns ConnectionKeys.x with default 0. The
        /// three parsers below follow the same three steps for their own type.
        /// </summary>
        public static int ParseInt(string text)
        {
            if (ConnectionKeys.SJ(text))
            {
                return 0;
            }

            try
            {
                // int.Parse follows the current culture's number format, so text it rejects goes
                // to the fallback.
                return int.Parse(text);
            }
            catch (Exception)
            {
                return ConnectionKeys.x(text, 0);
            }
        }

        public static long ParseLong(string text)
        {
            if (ConnectionKeys.SJ(text))
            {
                return 0L;
            }

            try
            {
                // Only this step differs from ParseInt; the fallback is the same call with the
                // same default.
                return long.Parse(text);
            }
            catch (Exception)
            {
                return ConnectionKeys.x(text, 0);
            }
        }

        public static float ParseFloat(string text)
        {
            if (ConnectionKeys.SJ(text))
            {
                return 0f;
            }

            try
            {
                // float.Parse also follows the current culture, so the decimal separator expected
                // depends on the machine's settings.
                return float.Parse(text);
            }
            catch (Exception)
            {
                return ConnectionKeys.h(text, 0f);
            }
        }

        public static double ParseDouble(string text)
        {
            if (ConnectionKeys.SJ(text))
            {
                return 0d;
            }

            try
            {
                return double.Parse(text);
            }
            catch (Exception)
            {
                return ConnectionKeys.S(text, 0d);
            }
        }

        /// <summary>
        /// Packs the scaled integer as two decimal digits per byte, right-aligned in a length-byte
        /// array, with a sign nibble of 15 for non-negative and 13 for negative in the low nibble
        /// of the last byte.
        /// </summary>
        private static void WritePackedDecimal(ByteStreamWriter writer, object value, int length, int scale)
        {
            // Scaling truncates toward zero, so digits past the scale are
            // dropped rather than rounded.
            long scaled = (long)((decimal)double.Parse(value.ToString()) * (decimal)Math.Pow(10d, (double)scale));
            // Only the magnitude's digits; the sign is carried by the character appended next.
            string digits = string.Format("{0}", (object)Math.Abs(scaled));

            digits += scaled >= 0L ? "+" : "-";
            // Digits plus sign must form an even count so every byte gets a full pair; otherwise a
            // leading 0 digit is added.
            if (digits.Length % 2 == 1)
            {
                digits = "0" + digits;
            }

            byte[] bytes = new byte[length];
            int target = bytes.Length - 1;
            // Example: -12.3 at scale 2 gives scaled -1230 and string 01230-. Pairs from the end
            // give 0x0D, 0x23 and 0x01, stored in the last three bytes with earlier bytes left
            // zero. More pairs than length drive target below 0 and throw, which ConvertToBytes
            // reports as a conversion failure.
            for (int i = digits.Length - 1; i > 0; i -= 2)
            {
                char lowChar = digits[i];
                char highChar = digits[i - 1];
                int low;
                int high;

                if (lowChar == '+')
                {
                    low = 15;
                }
                else if (lowChar == '-')
                {
                    low = 13;
                }
                else
                {
                    low = int.Parse(string.Concat((object)lowChar));
                }

                if (highChar == '+')
                {
                    high = 15;
                }
                else if (highChar == '-')
                {
                    high = 13;
                }
                else
                {
                    high = int.Parse(string.Concat((object)highChar));
                }

                // Low digit goes in bits 0-3, high digit in bits 4-7.
                bytes[target] = (byte)((low & 15 | high << 4 & 240) & 255);
                target--;
            }
            writer.WriteBytes(bytes);
        }

        /// <summary>
        /// Writes the scaled magnitude one character per byte, with the sign folded in by
        /// CharCodec.EncodeCharA from the sign and the last digit. Scaling multiplies in decimal
        /// before truncating to long.
        /// </summary>
        private static void WriteNumeric(ByteStreamWriter writer, object value, int length, int scale)
        {
            long scaled = (long)((decimal)double.Parse(value.ToString()) * (decimal)Math.Pow(10d, (double)scale));
            string digits = string.Format("{0}", (object)Math.Abs(scaled));
            char last = digits[digits.Length - 1];
            bool positive = scaled >= 0L;

            digits = string.Concat((object)StringSlicer.f(digits, 0, digits.Length - 2), (object)CharCodec.EncodeCharA(positive, last));
            byte[] bytes = new byte[length];
            // Fills every byte from the string by index, so the string must have at least length
            // characters; a shorter one throws and is reported as a conversion failure. The byte
            // cast keeps the low 8 bits of each char.
            for (int i = bytes.Length - 1; i >= 0; i--)
            {
                bytes[i] = (byte)digits[i];
            }
            writer.WriteBytes(bytes);
        }

        /// <summary>
        /// Same layout as WriteNumeric, but the scaling multiply is done in double rather than
        /// decimal, and the sign-carrying character comes from EncodeCharB.
        /// </summary>
        private static void WriteNumericSa(ByteStreamWriter writer, object value, int length, int scale)
        {
            long scaled = (long)(double.Parse(value.ToString()) * Math.Pow(10d, (double)scale));
            string digits = string.Format("{0}", (object)Math.Abs(scaled));
            char last = digits[digits.Length - 1];
            bool positive = scaled >= 0L;

            digits = string.Concat((object)StringSlicer.f(digits, 0, digits.Length - 2), (object)CharCodec.EncodeCharB(positive, last));
            byte[] bytes = new byte[length];
            for (int i = bytes.Length - 1; i >= 0; i--)
            {
                bytes[i] = (byte)digits[i];
            }
            writer.WriteBytes(bytes);
        }

        /// <summary>
        /// The sign is folded into the first digit via EncodeCharC instead of the last.
        /// </summary>
        private static void WriteNumericLeadingByte(ByteStreamWriter writer, object value, int length, int scale)
        {
            long scaled = (long)(double.Parse(value.ToString()) * Math.Pow(10d, (double)scale));
            string digits = string.Format("{0}", (object)Math.Abs(scaled));
            char first = digits[0];
            bool positive = scaled >= 0L;

            digits = string.Concat((object)CharCodec.EncodeCharC(positive, first), (object)StringSlicer.f(digits, 1, digits.Length - 1));
            byte[] bytes = new byte[length];
            // The copy runs over the string's length, so a string shorter than length leaves
            // trailing zero bytes, while one longer than length throws.
            for (int i = 0; i < digits.Length; i++)
            {
                bytes[i] = (byte)digits[i];
            }
            writer.WriteBytes(bytes);
        }

        /// <summary>
        /// Puts a separate sign character from FlagToSignChar in front of the digits.
        /// </summary>
        private static void WriteNumericLeadingSeparate(ByteStreamWriter writer, object value, int length, int scale)
        {
            long scaled = (long)(double.Parse(value.ToString()) * Math.Pow(10d, (double)scale));
            string digits = string.Format("{0}", (object)Math.Abs(scaled));
            bool positive = scaled >= 0L;

            digits = string.Concat((object)CharCodec.FlagToSignChar(positive), (object)StringSlicer.f(digits, 0, digits.Length - 1));
            byte[] bytes = new byte[length];
            // The copy runs from the top of the byte array down, so the string must cover every
            // byte or it throws.
            for (int i = digits.Length - 1; i >= 0; i--)
            {
                bytes[i] = (byte)digits[i];
            }
            writer.WriteBytes(bytes);
        }

        /// <summary>
        /// The sign is folded into the last digit via EncodeCharD, and the copy is left-aligned,
        /// leaving any bytes past the string zero.
        /// </summary>
        private static void WriteNumericTrailingByte(ByteStreamWriter writer, object value, int length, int scale)
        {
            long scaled = (long)(double.Parse(value.ToString()) * Math.Pow(10d, (double)scale));
            string digits = string.Format("{0}", (object)Math.Abs(scaled));
            char last = digits[digits.Length - 1];
            bool positive = scaled >= 0L;

            digits = string.Concat((object)StringSlicer.f(digits, 0, digits.Length - 2), (object)CharCodec.EncodeCharD(positive, last));
            byte[] bytes = new byte[length];
            for (int i = 0; i < digits.Length; i++)
            {
                bytes[i] = (byte)digits[i];
            }
            writer.WriteBytes(bytes);
        }

        /// <summary>
        /// A separate sign from FlagToSign is appended after the digits, and the copy is
        /// left-aligned like the trailing-byte form.
        /// </summary>
        private static void WriteNumericTrailingSeparate(ByteStreamWriter writer, object value, int length, int scale)
        {
            long scaled = (long)(double.Parse(value.ToString()) * Math.Pow(10d, (double)scale));
            string digits = string.Format("{0}", (object)Math.Abs(scaled));
            bool positive = scaled >= 0L;

            digits = string.Concat((object)StringSlicer.f(digits, 0, digits.Length - 1), (object)CharCodec.FlagToSign(positive));
            byte[] bytes = new byte[length];
            for (int i = 0; i < digits.Length; i++)
            {
                bytes[i] = (byte)digits[i];
            }
            writer.WriteBytes(bytes);
        }
    }
}
