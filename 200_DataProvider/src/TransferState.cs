/*
 * Keeps the state of one file transfer: the remote and local names, an optional in-memory payload,
 * byte counters and offsets that callers set or add to, and the download and upload streams. A
 * transfer is opened either by OpenForDownload, which checks the local file against StartByte and
 * the overwrite flag before opening a FileWriteStream, or by attaching streams the caller
 * supplies. OpenForUpload is static and only validates, opens and positions a FileReadStream.
 * Close ends either kind, and the closeStreams flag decides whether the streams are closed or only
 * released.
 */
using System;
using System.IO;

namespace DataProvider
{
    internal sealed class TransferState
    {
        private byte[] content_file_ = null;
        public void SetData(byte[] data)
        {
            content_file_ = data;
        }
        public byte[] GetData()
        {
            return content_file_;
        }
        private long start_byte_ = 0L;
        public long GetStartByte()
        {
            return start_byte_;
        }
        public void SetStartByte(long value)
        {
            start_byte_ = value;
        }
        private long write_byte_ = 0L;
        public long GetBytesTransferred()
        {
            return write_byte_;
        }
        public void SetBytesTransferred(long value)
        {
            write_byte_ = value;
        }
        private long bytes_ = 0L;
        public long GetBytesTotal()
        {
            return bytes_;
        }
        public void SetBytesTotal(long value)
        {
            bytes_ = value;
        }
        private long expectedin_ = 0L;
        public long GetContentLength()
        {
            return expectedin_;
        }
        public void SetContentLength(long value)
        {
            expectedin_ = value;
        }
        private long offset_ = 0L;
        public long GetElapsed()
        {
            return offset_;
        }
        public void SetElapsed(long value)
        {
            offset_ = value;
        }
        private long processed_ = 0L;
        public long GetFileSize()
        {
            return processed_;
        }
        public void SetFileSize(long value)
        {
            processed_ = value;
        }
        /// <summary>
        /// closed_ starts true and becomes false only through OpenForDownload or the Attach
        /// methods; Close sets it back.
        /// </summary>
        private bool closed_ = true;
        private StreamWrapper stream_ = null;
        public StreamWrapper GetStream()
        {
            return stream_;
        }
        private StreamWrapper upload_stream_ = null;
        public StreamWrapper GetUploadStream()
        {
            return this.upload_stream_;
        }
        /// <summary>
        /// Decides whether Close closes the streams or only drops the references, so callers can
        /// keep ownership of streams they attached.
        /// </summary>
        private bool close_streams_ = true;
        public bool IsClosed()
        {
            return closed_;
        }
        private FlexibleDate handler_ = null;
        public FlexibleDate GetHandler()
        {
            return handler_;
        }
        public void SetHandler(FlexibleDate value)
        {
            handler_ = value;
        }
        private long bytes_done_ = 0L;
        public long GetBytesDone()
        {
            return this.bytes_done_;
        }
        public void AddBytesDone(long value)
        {
            this.bytes_done_ += value;
        }
        private long bytes_sent_ = 0L;
        public long GetBytesSent()
        {
            return bytes_sent_;
        }
        public void AddBytesSent(long value)
        {
            bytes_sent_ += value;
        }
        private string remote_filename_ = "";
        public void SetRemoteName(string value)
        {
            remote_filename_ = value;
        }
        public string GetRemoteName()
        {
            return remote_filename_;
        }
        private string local_filename_ = "";
        public void SetLocalPath(string value)
        {
            local_filename_ = value;
        }
        public string GetLocalPath()
        {
            return local_filename_;
        }
        public IntBuffer Buffer = new IntBuffer();
        public long PendingOffset = 0L;
        internal TransferState(string remoteName, byte[] data) : base()
        {
            this.remote_filename_ = remoteName;
            this.content_file_ = data;
        }
        /// <summary>
        /// IOExceptions from flushing and closing are swallowed, so they do not stop the stream
        /// fields from being cleared or closed_ from being set. Only the download stream is
        /// flushed, and both references are cleared even when close_streams_ is false.
        /// </summary>
        public void Close()
        {
            if (this.stream_ != null)
            {
                try
                {
                    this.stream_.FlushStream();
                }
                catch (IOException)
                {
                }
                if (this.close_streams_)
                {
                    try
                    {
                        this.stream_.CloseStream();
                    }
                    catch (IOException)
                    {
                    }
                }
                this.stream_ = null;
            }
            if (this.upload_stream_ != null)
            {
                if (this.close_streams_)
                {
                    try
                    {
                        this.upload_stream_.CloseStream();
                    }
                    catch (IOException)
                    {
                    }
                }
                this.upload_stream_ = null;
            }
            this.closed_ = true;
        }
        /// <summary>
        /// StartByte must be set before this call because the checks depend on it. With overwrite
        /// false, StartByte 0 and file.H() true, it throws 1108; with StartByte above 0 and
        /// file.H() false, it throws 1107. An empty localFile skips the checks and the opening, yet
        /// the state is still marked open and close_streams_ is forced to true.
        /// </summary>
        public void OpenForDownload(string localFile, bool overwrite)
        {
            if (localFile.Length > 0)
            {
                FileHandle file = new FileHandle(localFile);
                if (!overwrite && file.H() && this.start_byte_ == 0L)
                {
                    string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                    throw new ArchiveException(1108, message);
                }
                if (this.start_byte_ > 0L && !file.H())
                {
                    string message = "Cannot download file: LocalFile does not exist and StartByte > 0";
                    throw new ArchiveException(1107, message);
                }
                try
                {
                    // The flag is false only when overwrite is true and StartByte is 0 or less.
                    // For example, overwrite false with StartByte 0, or any positive StartByte,
                    // passes true.
                    this.stream_ = new FileWriteStream(localFile, (overwrite && this.start_byte_ <= 0L) ? false : true);
                }
                catch (IOException ex)
                {
                    string message = "Cannot create file: " + ArchiveException.A(ex);
                    throw new ArchiveException(306, message);
                }
            }
            this.local_filename_ = localFile;
            this.close_streams_ = true;
            this.closed_ = false;
        }
        /// <summary>
        /// fileSize works as an out parameter: its first element receives file.s() before the
        /// stream is opened, so the array needs at least one element. An empty path, or a path
        /// where file.H() is false, throws 1107; failures to open or seek are rethrown as 303.
        /// </summary>
        public static StreamWrapper OpenForUpload(string localFile, long[] fileSize, long startByte)
        {
            StreamWrapper stream = null;
            if (localFile.Length == 0)
            {
                string message = "You must set LocalFile or UploadStream before attempting to upload.";
                throw new ArchiveException(1107, message);
            }
            FileHandle file = new FileHandle(localFile);
            if (!file.H())
            {
                string message = "Cannot upload file: LocalFile does not exist.";
                throw new ArchiveException(1107, message);
            }
            fileSize[0] = file.s();
            try
            {
                stream = new FileReadStream(localFile);
            }
            catch (IOException ex)
            {
                string message = "Cannot open LocalFile: " + ArchiveException.A(ex);
                throw new ArchiveException(303, message);
            }
            // Only a positive startByte seeks, and the seek runs on the stream just opened above.
            if (startByte > 0L)
            {
                try
                {
                    stream.SeekRelative(startByte);
                }
                catch (IOException ex)
                {
                    string message = "Cannot seek into LocalFile: " + ArchiveException.A(ex);
                    throw new ArchiveException(303, message);
                }
            }
            return stream;
        }
        /// <summary>
        /// Does not reset any byte counter or the local path. AttachUploadStream, by contrast, also
        /// records localFile and zeroes the value that GetBytesTransferred returns.
        /// </summary>
        public void AttachStream(StreamWrapper stream, bool closeStreams)
        {
            this.closed_ = false;
            this.stream_ = stream;
            this.close_streams_ = closeStreams;
        }
        public void AttachUploadStream(string localFile, StreamWrapper stream, bool closeStreams)
        {
            this.local_filename_ = localFile;
            this.closed_ = false;
            this.upload_stream_ = stream;
            this.close_streams_ = closeStreams;
            this.write_byte_ = 0L;
        }
    }
}
