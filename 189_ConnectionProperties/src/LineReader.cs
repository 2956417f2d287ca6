/*
 * Splits bytes that arrive in pieces into delimiter-ended lines, with each returned line capped at
 * maxLineLength bytes. Append adds data, and the caller then calls ReadLine until it returns null.
 * found[0] reports whether a delimiter ended the line, and position marks the first byte not yet
 * handed out.
 */
namespace ConnectionProperties
{
    internal sealed class LineReader
    {
        public bool HasDelimiter()
        {
            return delimiter.Length > 0;
        }

        public void Append(byte[] data)
        {
            buffer.m(data);
        }

        public byte[] ReadLine(bool[] found)
        {
            found[0] = false;
            byte[] line;
            int index;
            if (buffer.V() - position == 0)
            {
                if (position > 0)
                {
                    buffer.y();
                    position = 0;
                }
                return null;
            }
            if (delimiter.Length == 0)
            {
                line = buffer.ca(position);
                buffer.y();
                position = 0;
                return line;
            }
            // A line longer than maxLineLength comes back in maxLineLength-sized pieces with found
            // false. Example with 2048 and 5000 buffered bytes holding no delimiter: the first two
            // calls return 2048 bytes each. On the third call limit is 6144, which is past the
            // data, so the whole remainder is searched, nothing is found and the 904 bytes are
            // kept.
            int limit = position + maxLineLength;
            if (limit > buffer.V())
            {
                index = buffer.X(delimiter, position);
                if (index < 0)
                {
                    // Without a delimiter in the remainder, null is returned after buffer.a(0,
                    // position) and position goes back to zero, so the partial line waits for the
                    // next Append.
                    if (position > 0)
                    {
                        buffer.a(0, position);
                        position = 0;
                    }
                    return null;
                }
                found[0] = true;
                line = StringUtil.V(buffer.t(), position, index - position);
                // The delimiter is left out of the line and skipped. Example: a two-byte delimiter
                // at index 10 with position 0 gives a 10-byte line, and position becomes 12.
                position = index + delimiter.Length;
                return line;
            }
            index = buffer.m(delimiter, position, limit);
            if (index < 0)
            {
                line = StringUtil.V(buffer.t(), position, maxLineLength);
                position += maxLineLength;
                return line;
            }
            found[0] = true;
            line = StringUtil.V(buffer.t(), position, index - position);
            position = index + delimiter.Length;
            return line;
        }

        public byte[] delimiter = EmptyBytes.f;
        public int maxLineLength = 2048;
        private ByteBuffer2 buffer = new ByteBuffer2();
        private int position = 0;
    }
}
