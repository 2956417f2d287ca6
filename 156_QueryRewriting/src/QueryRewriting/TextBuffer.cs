/*
 * Wraps a ByteBuffer with string and integer helpers that pass data through EncodingHelper members
 * on the way in and out. WriteBlob, WriteInt and WriteChar append to the existing bytes.
 * WriteString, WriteStringPrefix, WriteBlobOrReset, WriteBlobPrefix and WriteSegment replace the
 * whole content. ToText, ContentEquals, TrimInPlace and ParseInt each build a string from the full
 * byte content. Mutators return 0.
 */
using System;
namespace QueryRewriting
{
    internal class TextBuffer
    {
        private ByteBuffer buffer;
        public TextBuffer()
        {
            buffer = new ByteBuffer();
        }

        public int WriteBlob(byte[] data)
        {
            if (data != null)
            {
                buffer.AppendAll(data);
            }
            return 0;
        }

        public int WriteInt(int value)
        {
            buffer.AppendAll(EncodingHelper.H(string.Concat(value)));
            return 0;
        }

        public int WriteString(string value)
        {
            if (value == null)
            {
                value = "";
            }
            buffer.AssignAll(EncodingHelper.H(value));
            return 0;
        }

        /// <summary>
        /// A negative length leaves the current content unchanged, and a null string is treated as
        /// empty.
        /// </summary>
        public int WriteStringPrefix(string value, int length)
        {
            if (value == null)
            {
                value = "";
            }
            if (length >= 0)
            {
                buffer.AssignAll(EncodingHelper.H(StringHelper.Y(value, 0, length)));
            }
            return 0;
        }

        /// <summary>
        /// A null array clears the buffer instead of throwing.
        /// </summary>
        public int WriteBlobOrReset(byte[] data)
        {
            if (data == null)
            {
                return Clear();
            }
            buffer.AssignAll(data);
            return 0;
        }

        public int WriteBlobPrefix(byte[] data, int length)
        {
            if (data == null)
            {
                return Clear();
            }
            if (length >= 0)
            {
                buffer.AssignPrefix(data, length);
            }
            return 0;
        }

        /// <summary>
        /// The cast keeps only the low 8 bits: 'A' stays 0x41, but U+20AC is stored as 0xAC.
        /// </summary>
        public int WriteChar(char value)
        {
            buffer.AppendByte((byte)value);
            return 0;
        }

        /// <summary>
        /// end is exclusive. A separate slice array is taken first, then assigned back from index
        /// 0.
        /// </summary>
        public int KeepRange(int start, int end)
        {
            buffer.AssignAll(buffer.Slice(start, end));
            return 0;
        }

        public int KeepFrom(int start)
        {
            buffer.AssignAll(buffer.SliceFrom(start));
            return 0;
        }

        public bool ContentEquals(string value)
        {
            if (value == null)
            {
                value = "";
            }
            return ToText().Equals(value);
        }

        /// <summary>
        /// Because this goes through WriteBlobPrefix, a null from segment.p() clears the buffer and
        /// a negative segment.F() leaves it unchanged.
        /// </summary>
        public int WriteSegment(Segment segment)
        {
            return this.WriteBlobPrefix(segment.p(), segment.F());
        }

        public string ToText()
        {
            return EncodingHelper.I(buffer.ToArray());
        }

        public byte[] ToBytes()
        {
            return buffer.ToArray();
        }

        public int Clear()
        {
            buffer.Reset();
            return 0;
        }

        public int GetLength()
        {
            return buffer.Length();
        }

        /// <summary>
        /// The trimmed text replaces the content rather than being appended.
        /// </summary>
        public int TrimInPlace()
        {
            WriteString(ToText().Trim());
            return 0;
        }

        public int ParseInt()
        {
            return this.ParseDigits(ToText());
        }

        /// <summary>
        /// Reads an optional leading '-' and then digits up to the first non-digit. For example,
        /// "-12ab" gives -12, while " 12" and "+5" give 0 because their first character stops the
        /// loop; "" and "-" also give 0.
        /// </summary>
        private int ParseDigits(string text)
        {
            if (text == null || text.Length == 0)
            {
                return 0;
            }
            int sign = 1;
            int index = 0;
            if (text[0] == '-')
            {
                sign = -1;
                index++;
            }
            int value = 0;
            for (; index < text.Length; index++)
            {
                char digit = text[index];
                if (digit < '0' || digit > '9')
                {
                    break;
                }
                value = 10 * value + (digit - '0');
            }
            return sign * value;
        }

        /// <summary>
        /// Returns '\0' at or past the end. Each byte becomes one char, so multi-byte sequences are
        /// not joined.
        /// </summary>
        public char CharAt(int index)
        {
            if (index < buffer.Length())
            {
                return (char)buffer.GetByte(index);
            }
            return '\0';
        }

        /// <summary>
        /// Example: 3 bytes with width 5 gain two spaces, and 7 bytes with width 5 are cut to the
        /// first 5.
        /// </summary>
        public int PadTo(int width)
        {
            if (buffer.Length() == width)
            {
                return 0;
            }
            if (buffer.Length() > width)
            {
                return this.KeepRange(0, width);
            }
            for (int index = buffer.Length(); index < width; index++)
            {
                WriteChar(' ');
            }
            return 0;
        }

        /// <summary>
        /// Strings are compared by content and anything else by reference through the base class,
        /// which GetHashCode also uses.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is string)
            {
                return ContentEquals((string)other);
            }
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
