/*
 * Splits output across numbered files and reads such a series back in order. A run of '?' in the
 * file name marks where the zero-padded file number goes. The writer counts bytes per file and
 * opens the next number when the current file reaches maxSize. The reader opens the next number
 * when the current file reports no bytes available, and ends quietly when a later file cannot be
 * opened. Each class builds names from its own fileIndex counter, which starts at 0 and goes up by
 * one per opened file.
 */
namespace SapConnector
{
    using System;
    using System.IO;
    
    /// <summary>
    /// A file output stream that rolls over if a maxSize is
    /// exceeded.
    /// <h4><u>Rollover Example</u></h4>
    /// <p>Below is an example of what output might look like in a directory after multiple writes to a file with a maxSize
    /// of 100 bytes:</p>
    /// <blockquote><pre>
    /// output_00.txt
    /// output_01.txt
    /// output_02.txt
    /// </pre></blockquote>
    /// </summary>
    internal sealed class SplitFileWriter : IDataStream
    {
        
        /// <summary>
        /// The file currently being written; it is replaced on each rollover.
        /// </summary>
        internal IDataStream InnerStream = null;
        private bool overwrite = false;
        private string fileName = "";
        private long maxSize = 0L;
        /// <summary>
        /// Bytes written to the current file; it is reset to 0 on every OpenNextFile call.
        /// </summary>
        private long bytesWritten = 0L;
        /// <summary>
        /// Number that goes into the next file name; it advances only when a '?' placeholder is
        /// used.
        /// </summary>
        private int fileIndex = 0;
        
        /// <summary>
        /// Opens the first file at once, so an existing file with overwrite false throws from the
        /// constructor.
        /// </summary>
        public SplitFileWriter(string fileName, long maxSize, bool overwrite)
        {
            this.maxSize = maxSize;
            this.fileName = fileName;
            this.overwrite = overwrite;
            OpenNextFile(fileName);
        }
        
        /// <summary>
        /// Opens the file that gets the next index, closing the current one first. Without a
        /// positive maxSize or a '?' in the name, and with a file already open, it only resets the
        /// byte count. That file then keeps growing past maxSize.
        /// </summary>
        private void OpenNextFile(string path)
        {
            int markStart;
            int markLength;
            string number;
            bool exists;
            bool condition;
            if (InnerStream != null && (this.maxSize <= 0L || !(path.IndexOf("?") >= 0)))
            {
                this.bytesWritten = 0L;
                return;
            }
            try
            {
                condition = InnerStream == null;
                if (!condition)
                {
                    InnerStream.CloseStream();
                }
            }
            catch (System.IO.IOException)
            {
                throw new ConnectionException2(0x130, "Error closing file \"" + path + "\".");
            }
            this.bytesWritten = 0L;
            // The '?' run is replaced only when maxSize is positive; otherwise the path is opened
            // as written, question marks included.
            condition = this.maxSize <= 0L || !(path.IndexOf("?") >= 0);
            if (!condition)
            {
                // Only the run that starts at the first '?' is replaced; any later '?' stays in
                // the name.
                markStart = path.IndexOf("?");
                markLength = 0;
                for (int index = markStart; (index < path.Length); index++)
                {
                    condition = path[index] == '?';
                    if (!condition)
                    {
                        break;
                    }
                    markLength++;
                }
                // The number is left-padded with zeros to the run length but never cut:
                // "out_??.txt" with index 3 gives "out_03.txt", and with index 123 it gives
                // "out_123.txt".
                number = string.Concat(((object)(fileIndex)));
                while ((markLength > number.Length))
                {
                    number = "0" + number;
                }
                path = (BufferHelper.Substring(path, 0, markStart) + number + BufferHelper.Substring(path, markStart + markLength));
                fileIndex++;
            }
            // Each rollover file is checked on its own, so overwrite false fails on the first
            // number that already exists.
            exists = new InputFile(path).Exists();
            condition = this.overwrite || !exists;
            if (!condition)
            {
                throw new ConnectionException2(8, "File \"" + path + "\" exists and Overwrite is set to false.");
            }
            try
            {
                // The file stream is wrapped in a buffer; data written to it is kept buffered
                // until FlushData or CloseStream.
                InnerStream = (IDataStream)(System.IO.Stream)new BufferedOutput((System.IO.Stream)(IDataStream)new OutputFile(path));
            }
            catch (System.IO.IOException)
            {
                throw new ConnectionException2(3, "Cannot create file \"" + path + "\".");
            }
        }
        
        /// <summary>
        /// Text is encoded with BufferHelper's encoding before being split like any other bytes.
        /// </summary>
        public override void Put(string text)
        {
            this.Put(BufferHelper.GetEncoding().GetBytes(text));
        }
        
        /// <summary>
        /// The value is narrowed to int before it is written.
        /// </summary>
        public override void Put(long value)
        {
            this.Put(((int)(value)));
        }
        
        public override void Put(char value)
        {
            this.Put(((int)(value)));
        }
        
        public override void Put(byte[] data)
        {
            PutRange(data, 0, data.Length);
        }
        
        /// <summary>
        /// Throws for null data or a bad range and returns at once for a zero count. Otherwise it
        /// writes in chunks that never cross maxSize, rolling over as soon as a file is full.
        /// </summary>
        public override void PutRange(byte[] data, int offset, int count)
        {
            int chunk;
            bool condition = !(data == null);
            if (!condition)
            {
                throw new System.NullReferenceException();
            }
            condition = ((offset >= 0))
                        && ((offset <= data.Length)
                        && ((count >= 0)
                        && ((offset + count <= data.Length)
                        && !((offset + count < 0)))));
            if (!condition)
            {
                throw new System.Exception();
            }
            condition = !(count == 0);
            if (!condition)
            {
                return;
            }
            for (; (count > 0); )
            {
                chunk = count;
                condition = this.maxSize <= 0L;
                if (!condition)
                {
                    // Chunk is limited to the space left in the current file: with maxSize 100, 90
                    // bytes written and 25 to write, 10 bytes go here and 15 go into the next
                    // file.
                    chunk = ((int)(System.Math.Min(((long)(count)), (this.maxSize - this.bytesWritten))));
                }
                InnerStream.PutRange(data, offset, chunk);
                offset += chunk;
                count = (int)(count - chunk);
                this.bytesWritten += chunk;
                // Rollover happens as soon as a file fills, so data that ends exactly at maxSize
                // leaves a newly opened empty file.
                condition = this.maxSize <= 0L || this.bytesWritten < this.maxSize;
                if (!condition)
                {
                    OpenNextFile(fileName);
                }
            }
        }
        
        public override void FlushData()
        {
            InnerStream.FlushData();
        }
        
        public override void CloseStream()
        {
            InnerStream.CloseStream();
        }
        
        /// <summary>
        /// Unlike PutRange, this checks for a full file before writing, so a single byte never
        /// opens an empty trailing file.
        /// </summary>
        public override void Put(int value)
        {
            bool condition = this.maxSize <= 0L || this.bytesWritten < this.maxSize;
            if (!condition)
            {
                OpenNextFile(fileName);
            }
            try
            {
                InnerStream.Put(value);
            }
            catch (System.IO.IOException)
            {
                throw new ConnectionException2(3, "Cannot create file \"" + fileName + "\".");
            }
            this.bytesWritten++;
        }
        
        /// <summary>
        /// Returns the number the next rollover file will use, not the number of the file open now.
        /// </summary>
        public int GetFileIndex()
        {
            int index = fileIndex;
            return index;
        }
    }

    /// <summary>
    /// A file input stream that reads rolled over files in sequence.
    /// <h4><u>Rollover Option</u></h4>
    /// <p>In order to signal the existance of rollover files, question marks are required in the filename
    /// where rollover would take place. The rollover will be numbered starting at zero, padded with zeros
    /// to the number of question marks.</p>
    /// <h4><u>Rollover Example</u></h4>
    /// <p>Below is an example of what their existence might look like in a directory if trying to read rolled over
    /// input form a file with a maxSize of 100 bytes:</p>
    /// <blockquote><pre>
    /// input_00.txt
    /// input_01.txt
    /// input_02.txt
    /// </pre></blockquote>
    /// <h4><u>Exception Blocking</u></h4>
    /// <p>Please note that when rollover is requested, exceptions will not be thrown if a following file is not present.
    /// This is to give room for the rollover mechanism, which relies on this very condition, to work properly.</p>
    /// </summary>
    internal sealed class SequentialFileReader : IDataStream
    {
        
        /// <summary>
        /// The file currently being read; null once the series has ended.
        /// </summary>
        private IDataStream stream;
        private string fileName = "";
        /// <summary>
        /// Set when the name contains a '?' after its first character, and cleared once a later
        /// file cannot be opened.
        /// </summary>
        private bool rollover = false;
        private int fileIndex = 0;
        
        /// <summary>
        /// The first file is opened at once and must exist.
        /// </summary>
        public SequentialFileReader(string fileName)
        {
            this.fileName = fileName;
            OpenNextFile(fileName);
        }
        
        /// <summary>
        /// Closes the current file and opens the next one in the series. Only the first file
        /// (fileIndex 1 with rollover, 0 without) has to exist. A later file that cannot be opened
        /// ends the series: the stream becomes null and rollover is turned off.
        /// </summary>
        private void OpenNextFile(string path)
        {
            int markStart;
            int markLength;
            string number;
            bool exists;
            bool condition;
            try
            {
                condition = this.stream == null;
                if (!condition)
                {
                    this.stream.CloseStream();
                }
            }
            catch (System.IO.IOException)
            {
                throw new ConnectionException2(0x130, "Error closing file \"" + path + "\".");
            }
            // A '?' at index 0 does not turn on rollover, so such a name is opened literally.
            condition = path.IndexOf("?") > 0;
            if (condition)
            {
                this.rollover = true;
                markStart = path.IndexOf("?");
                markLength = 0;
                for (int index = markStart; (index < path.Length); index++)
                {
                    condition = path[index] == '?';
                    if (!condition)
                    {
                        break;
                    }
                    markLength++;
                }
                number = string.Concat(((object)(fileIndex)));
                while ((markLength > number.Length))
                {
                    number = "0" + number;
                }
                path = (BufferHelper.Substring(path, 0, markStart) + number + BufferHelper.Substring(path, markStart + markLength));
                fileIndex++;
            }
            exists = new InputFile(path).Exists();
            // The existence check applies only to the first file; later files go straight to the
            // open attempt.
            condition = fileIndex != (this.rollover ? 1 : 0) ? true : exists;
            if (!condition)
            {
                throw new ConnectionException2(4, "File \"" + path + "\" does not exist.");
            }
            try
            {
                this.stream = (IDataStream)(System.IO.Stream)new ReadBufferStream((System.IO.Stream)(IDataStream)new ChunkReader(path));
            }
            catch (System.IO.IOException)
            {
                // fileIndex is moved back so GetFileIndex counts only files that were opened.
                condition = fileIndex <= (this.rollover ? 1 : 0);
                if (!condition)
                {
                    this.stream = null;
                    this.rollover = false;
                    fileIndex--;
                }
                else
                {
                    throw new ConnectionException2(4, "Cannot open file \"" + path + "\" for reading.");
                }
            }
        }
        
        /// <summary>
        /// Relies on AvailableBytes reporting 0 at the end of the current file to move on. After
        /// the series has ended it returns -1.
        /// </summary>
        public override int ReadNext()
        {
            int value;
            bool condition = !rollover || AvailableBytes() != 0;
            if (!condition)
            {
                OpenNextFile(this.fileName);
            }
            value = this.stream == null ? -1 : this.stream.ReadNext();
            return value;
        }
        
        public override int ReadInto(byte[] buffer)
        {
            int read = this.ReadRange(buffer, 0, buffer.Length);
            return read;
        }
        
        /// <summary>
        /// Returns -1 only when the very first byte is at end of input. An IOException after that
        /// stops the loop and returns the bytes already read; a short count can come from a file
        /// boundary as well as from the end.
        /// </summary>
        public override int ReadRange(byte[] buffer, int offset, int count)
        {
            int value;
            int read;
            int result;
            bool condition = !(buffer == null);
            if (!condition)
            {
                throw new System.NullReferenceException();
            }
            condition = ((offset >= 0))
                        && ((offset <= buffer.Length)
                        && ((count >= 0)
                        && ((offset + count <= buffer.Length)
                        && !((offset + count < 0)))));
            if (!condition)
            {
                throw new System.Exception();
            }
            condition = !(count == 0);
            if (!condition)
            {
                return 0;
            }
            value = this.ReadNext();
            condition = !(value == -1);
            if (!condition)
            {
                return -1;
            }
            buffer[offset++] = ((byte)(value));
            read = 1;
            // Bytes are pulled one at a time through ReadNext, so each one can trigger a move to
            // the next file.
            try
            {
                for (; (read < count); )
                {
                    value = this.ReadNext();
                    condition = !(value == -1);
                    if (!condition)
                    {
                        break;
                    }
                    condition = buffer == null;
                    if (!condition)
                    {
                        buffer[offset++] = ((byte)(value));
                    }
                    read++;
                }
            }
            catch (System.IO.IOException)
            {
            }
            result = read;
            return result;
        }
        
        /// <summary>
        /// Skips only within the current file; it does not move to the next one, and throws once
        /// the series has ended because the stream is null.
        /// </summary>
        public override long SkipBytes(long count)
        {
            long skipped = this.stream.SkipBytes(count);
            return skipped;
        }
        
        /// <summary>
        /// In rollover mode, a current file with nothing available makes this open the next file
        /// and report that file's count; 0 means the series has ended.
        /// </summary>
        public override int AvailableBytes()
        {
            int available;
            bool condition = !rollover || this.stream.AvailableBytes() != 0;
            if (!condition)
            {
                OpenNextFile(this.fileName);
            }
            available = this.stream == null ? 0 : this.stream.AvailableBytes();
            return available;
        }
        
        public override void CloseStream()
        {
            bool condition = this.stream == null;
            if (!condition)
            {
                this.stream.CloseStream();
            }
        }
        
        /// <summary>
        /// Reports mark support of the current file only.
        /// </summary>
        public override bool SupportsMark()
        {
            bool supported = this.stream.SupportsMark();
            return supported;
        }
        
        /// <summary>
        /// After the series ends, this equals the number of files opened when rollover was in use.
        /// </summary>
        public int GetFileIndex()
        {
            int index = fileIndex;
            return index;
        }
    }
}
