/*
 * Reads one byte stream from a chain of files named from a pattern, moving to the next file when
 * the current one reports no bytes available. OpenNextFile closes any current stream, builds the
 * name, checks that it exists and opens it. The constructor calls it once, and gU and gw call it
 * again while numbered mode lasts. A failed open after the first file ends the chain, so reads
 * then return -1.
 */
namespace ruo200u
{
    internal sealed class YKH : WOF
    {
        private WOF input;
        private string fileNamePattern = "";
        /// <summary>
        /// Set only when the pattern has a '?' after its first character, and cleared when a later
        /// file fails to open, which stops all further switching.
        /// </summary>
        private bool numbered = false;
        /// <summary>
        /// Index for the next numbered name; it is 1 right after the first numbered open, which is
        /// how the first file is told apart in the checks below.
        /// </summary>
        private int fileIndex = 0;
        public YKH(string fileName)
        {
            fileNamePattern = fileName;
            this.OpenNextFile(fileName);
        }
        /// <exception cref="System.IO.IOException"/>
        private void OpenNextFile(string fileName)
        {
            bool exists;
            bool condition;
            try
            {
                condition = ((input != null) ? true : false);
                if (condition)
                {
                    input.gs();
                }
            }
            catch (System.IO.IOException)
            {
                throw new YKM(304, "Error closing file \"" + fileName + "\".");
            }
            // A '?' only at position 0 leaves the name unchanged. With "part??.bin" and index 7
            // the name becomes "part07.bin"; index 123 gives "part123.bin", since padding never
            // truncates.
            condition = ((fileName.IndexOf("?") > 0) ? true : false);
            if (condition)
            {
                numbered = true;
                int start, width;
                start = fileName.IndexOf("?");
                width = 0;
                for (int i = start; i < fileName.Length; i++)
                {
                    if (fileName[i] == '?')
                    {
                        width++;
                    }
                    else
                    {
                        break;
                    }
                }
                string number;
                number = (fileIndex).ToString();
                while (width > number.Length)
                {
                    number = "0" + number;
                }
                fileName = fileName.Substring(0, start) + number + fileName.Substring(start + width);
                fileIndex++;
            }
            exists = new YXE(fileName).H();
            // Only the first file must exist: fileIndex is 1 after the first numbered name, or
            // stays 0 without numbering. For a later missing file, the open attempt below decides.
            condition = ((fileIndex != (numbered ? 1 : 0) || exists) ? true : false);
            if (!condition)
            {
                throw new YKM(4, "File \"" + fileName + "\" does not exist.");
            }
            try
            {
                input = new YXn(new YRY(fileName));
            }
            catch (System.IO.IOException)
            {
                // Failing on the first file is an error; on a later one the chain ends quietly,
                // and fileIndex is stepped back so it counts only opened names.
                condition = ((fileIndex <= (numbered ? 1 : 0)) ? true : false);
                if (condition)
                {
                    throw new YKM(4, "Cannot open file \"" + fileName + "\" for reading.");
                }
                input = null;
                numbered = false;
                fileIndex--;
            }
        }
        /// <exception cref="System.IO.IOException"/>
        public override int gU()
        {
            int a;
            bool b;
            // gw may already have moved to the next file; if the count is still zero afterwards,
            // another file is opened.
            b = ((numbered && gw() == 0) ? true : false);
            if (b)
            {
                this.OpenNextFile(fileNamePattern);
            }
            a = (input == null) ? -1 : input.gU();
            return a;
        }
        /// <exception cref="System.IO.IOException"/>
        public override int rh(byte[] buffer)
        {
            int b = wQ(buffer, 0, buffer.Length);
            return b;
        }
        /// <exception cref="System.IO.IOException"/>
        public override int wQ(byte[] buffer, int offset, int count)
        {
            int value, read;
            if (buffer == null)
            {
                throw new System.NullReferenceException();
            }
            if (!(offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length && offset + count >= 0))
            {
                throw new System.Exception();
            }
            if (count == 0)
            {
                return 0;
            }
            // A -1 on the first byte means end of stream; after that, an IOException only stops
            // the loop and the bytes read so far are returned.
            value = gU();
            if (value == -1)
            {
                return -1;
            }
            buffer[offset] = (byte)value;
            read = 1;
            try
            {
                for (; read < count; read++)
                {
                    value = gU();
                    if (value == -1)
                    {
                        break;
                    }
                    if (buffer != null)
                    {
                        buffer[offset + read] = (byte)value;
                    }
                }
            }
            catch (System.IO.IOException)
            {
            }
            return read;
        }
        /// <exception cref="System.IO.IOException"/>
        public override long rI(long count)
        {
            long b = input.rI(count);
            return b;
        }
        /// <exception cref="System.IO.IOException"/>
        public override int gw()
        {
            int available;
            bool a;
            a = ((numbered && input.gw() == 0) ? true : false);
            if (a)
            {
                this.OpenNextFile(fileNamePattern);
            }
            // Once the chain has ended, input is null and 0 is reported.
            available = ((input == null) ? 0 : input.gw());
            return available;
        }
        /// <exception cref="System.IO.IOException"/>
        public override void gs()
        {
            bool a = (input == null) ? true : false;
            if (!a)
            {
                input.gs();
            }
        }
        public override bool gC()
        {
            bool a = input.gC();
            return a;
        }
        public int M()
        {
            int a = fileIndex;
            return a;
        }
    }
}
