namespace ruo200u
{
    /// <summary>
    /// Writes to a chain of files named from a pattern; a run of '?' at any position is
    /// replaced by a zero-padded index, and a new file starts each time maxFileSize bytes have gone
    /// to the current one. Without such a run, the limit only restarts the byte count and writing
    /// goes on in the same file.
    /// </summary>
    internal sealed class YKi : WOF
    {
        internal WOF W = null;
        private bool overwrite = false;
        private string fileNamePattern = "";
        private long maxFileSize = 0L;
        private long bytesWritten = 0L;
        private int fileIndex = 0;
        public YKi(string fileName, long maxSize, bool allowOverwrite)
        {
            maxFileSize = maxSize;
            fileNamePattern = fileName;
            overwrite = allowOverwrite;
            OpenNextFile(fileName);
        }
        /// <exception cref="System.IO.IOException"/>
        private void OpenNextFile(string fileName)
        {
            bool exists;
            bool condition;
            if (W != null && !(maxFileSize > 0 && fileName.IndexOf("?") >= 0))
            {
                bytesWritten = 0;
                return;
            }
            try
            {
                condition = (W != null) ? true : false;
                if (condition)
                {
                    W.gs();
                }
            }
            catch (System.IO.IOException)
            {
                throw new YKM(304, "Error closing file \"" + fileName + "\".");
            }
            bytesWritten = 0;
            // Numbering needs both a positive size limit and a '?' at any position; otherwise
            // the pattern is used as the file name itself. With "out??.dat" and index 3 the name
            // is "out03.dat"; index 100 gives "out100.dat", since padding never truncates.
            condition = ((maxFileSize > 0 && fileName.IndexOf("?") >= 0) ? true : false);
            if (condition)
            {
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
            // An existing file is rejected unless overwrite is allowed; every file in the chain is
            // checked, not just the first.
            condition = ((overwrite || !exists) ? true : false);
            if (!condition)
            {
                throw new YKM(8, "File \"" + fileName + "\" exists and Overwrite is set to false.");
            }
            try
            {
                W = new YXS(new YRE(fileName));
            }
            catch (System.IO.IOException)
            {
                throw new YKM(3, "Cannot create file \"" + fileName + "\".");
            }
        }
        /// <exception cref="System.IO.IOException"/>
        public override void rV(string text)
        {
            rV(YKd.a().GetBytes(text));
        }
        /// <exception cref="System.IO.IOException"/>
        public override void rV(long value)
        {
            // The value goes through the single-int overload, which counts it as one byte toward
            // the limit.
            rV((int)value);
        }
        /// <exception cref="System.IO.IOException"/>
        public override void rV(char value)
        {
            rV((int)value);
        }
        /// <exception cref="System.IO.IOException"/>
        public override void rV(byte[] buffer)
        {
            wE(buffer, 0, buffer.Length);
        }
        /// <exception cref="System.IO.IOException"/>
        public override void wE(byte[] buffer, int offset, int count)
        {
            int chunk;
            bool k;
            k = ((buffer != null) ? true : false);
            if (!k)
            {
                throw new System.NullReferenceException();
            }
            // The last test catches int overflow of offset + count.
            k = ((offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length && !(offset + count < 0)) ? true : false);
            if (!k)
            {
                throw new System.Exception();
            }
            k = ((count == 0) ? true : false);
            if (k)
            {
                return;
            }
            while (true)
            {
                chunk = count;
                k = ((maxFileSize > 0L) ? true : false);
                if (k)
                {
                    // Caps the chunk at the room left in the current file, e.g. limit 1000 with
                    // 900 written lets only 100 bytes through before the next file is opened.
                    chunk = (int)System.Math.Min((long)count, maxFileSize - bytesWritten);
                }
                W.wE(buffer, offset, chunk);
                offset += chunk;
                count -= chunk;
                bytesWritten += chunk;
                k = ((maxFileSize > 0L && bytesWritten >= maxFileSize) ? true : false);
                if (k)
                {
                    // Rolls over as soon as the limit is reached, so with numbered names a write
                    // ending exactly on the limit opens an empty next file.
                    OpenNextFile(fileNamePattern);
                }
                if (!(count > 0))
                {
                    break;
                }
            }
        }
        /// <exception cref="System.IO.IOException"/>
        public override void gk()
        {
            W.gk();
        }
        /// <exception cref="System.IO.IOException"/>
        public override void gs()
        {
            W.gs();
        }
        /// <exception cref="System.IO.IOException"/>
        public override void rV(int value)
        {
            // Rolls over before writing rather than after, unlike the buffer path.
            bool b = ((maxFileSize <= 0L || bytesWritten < maxFileSize) ? true : false);
            if (!b)
            {
                OpenNextFile(fileNamePattern);
            }
            try
            {
                W.rV(value);
            }
            catch (System.IO.IOException)
            {
                throw new YKM(3, "Cannot create file \"" + fileNamePattern + "\".");
            }
            bytesWritten++;
        }
        /// <summary>
        /// Returns the index the next file would take, which equals the number of numbered files
        /// opened so far.
        /// </summary>
        public int G()
        {
            int a = fileIndex;
            return a;
        }
    }
}
