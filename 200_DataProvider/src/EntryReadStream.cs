/*
 * Read-only stream that joins the data of the entries listed in folder.BindIndices, in that order.
 * For each entry it opens a StreamWrapper, taken from entry.Data if set or otherwise from
 * sink.baX, and skips entries for which that yields null. A Read call returns bytes from at most
 * one entry, so callers must keep reading until it returns 0. Returned bytes go to crc.Y and
 * sink.ye. When an entry is exhausted, CloseEntry stores the crc.U value, IsFinished and the byte
 * count on the ZipEntry before advancing index. Position counts all bytes returned; Length counts
 * only the bytes of entries already closed.
 */
using System;
using System.IO;

namespace DataProvider
{
    internal sealed class EntryReadStream : Stream, Coder, IEntryReader
    {
        private FolderData folder = null;
        private FileCollection files = null;
        private IDataSink sink = null;
        private long bytesRead = 0L;
        private long totalEntryBytes = 0L;
        private StreamWrapper entryStream = null;
        private bool entryOpen = false;
        private int index = 0;
        private byte[] singleByte = new byte[1];
        private Crc322 crc = new Crc322();
        private long entryBytesRead = 0L;
        private long entryLength = 0L;

        public EntryReadStream(FolderData folder, FileCollection files, IDataSink sink) {
            this.sink = sink;
            this.folder = folder;
            this.files = files;
        }
        /// <summary>
        /// The loop repeats only while no entry is open or the open entry returned no bytes. A
        /// successful read breaks out, so at most one entry contributes per call.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) {
            int num = 0;
            while (count > 0) {
                if (index >= folder.BindIndices.x()) {
                    break;
                }
                if (entryOpen) {
                    if (entryStream != null) {
                        int num2 = 0;
                        // Clamps the request to what is left of the entry's DataLength. With
                        // entryLength 10, 7 already read and count 100, only 3 bytes are asked
                        // for.
                        long num3 = entryLength - entryBytesRead;
                        if (num3 > (long)count) {
                            num3 = (long)count;
                        }
                        try {
                            num2 = entryStream.ReadInto(buffer, offset, (int)num3);
                            if (num2 > 0) {
                                crc.Y(buffer, (uint)offset, (uint)num2);
                                entryBytesRead += (long)num2;
                                bytesRead += (long)num2;
                            }
                        } catch (IOException innerException) {
                            throw new ArchiveException(innerException);
                        }
                        // An entry closes either when its stream returns no bytes or when
                        // DataLength is reached. The zero-byte case continues the loop to the next
                        // entry, so a call returns 0 only after the last entry.
                        if (num2 <= 0 || entryBytesRead >= entryLength) {
                            CloseEntry();
                        }
                        if (num2 <= 0) {
                            continue;
                        }
                        num = num2;
                        // Only the bytes from this call are passed on, at the caller's offset.
                        sink.ye(buffer, offset, num);
                    }
                    break;
                } else {
                    OpenNextEntry();
                }
            }
            int result = num;
            return result;
        }
        /// <summary>
        /// Adds the entry's bytes to the running total and advances index even when no entry stream
        /// is open, as can happen when Close is called between entries.
        /// </summary>
        private void CloseEntry() {
            totalEntryBytes += entryBytesRead;
            if (entryStream != null) {
                try {
                    entryOpen = false;
                    entryStream.CloseStream();
                    entryStream = null;
                    if (index >= 0 && index < folder.BindIndices.x()) {
                        ZipEntry entry = files.d(folder.BindIndices.Y(index));
                        entry.Crc = (int)crc.U();
                        entry.IsFinished = true;
                        // DataLength is replaced by the count actually read, which can be smaller
                        // than the declared length if the stream ended early.
                        entry.DataLength = entryBytesRead;
                    }
                } catch (IOException innerException) {
                    throw new ArchiveException(innerException);
                }
            }
            index++;
            entryLength = 0L;
            entryBytesRead = 0L;
        }
        public long GetBytesRead() {
            long read = bytesRead;
            return read;
        }
        public long GetTotalEntryBytes() {
            long total = totalEntryBytes;
            return total;
        }
        public StreamWrapper AsCprHandle() {
            StreamWrapper handle = (StreamWrapper)(Stream)this;
            return handle;
        }
        public override void Close() {
            CloseEntry();
        }
        private void OpenNextEntry() {
            crc.K();
            entryBytesRead = 0L;
            entryLength = 0L;
            // Steps past entries with no stream. If none remains, entryOpen stays false and Read's
            // loop ends on the index check.
            while (index < folder.BindIndices.x()) {
                ZipEntry entry = files.d(folder.BindIndices.Y(index));
                if (entry.Data != null) {
                    entryStream = entry.Data;
                } else {
                    entryStream = sink.baX(entry.FileIndex);
                }
                if (entryStream != null) {
                    entryOpen = true;
                    entryLength = entry.DataLength;
                    break;
                }
                index++;
            }
        }
        public override bool CanRead {
            get {
                return true;
            }
        }
        public override bool CanSeek {
            get {
                return false;
            }
        }
        public override bool CanWrite {
            get {
                return false;
            }
        }
        public override void Flush() {
        }
        public override long Length {
            get {
                return GetTotalEntryBytes();
            }
        }
        public override long Position {
            get {
                return GetBytesRead();
            }
            set {
            }
        }
        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException("no need to implement");
        }
        public override void SetLength(long value) {
            throw new NotSupportedException("no need to implement");
        }
        public override void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException("no need to implement");
        }
        public long GetEntryLength(int index) {
            // Indexes files directly rather than through BindIndices. It throws ArchiveException
            // for a negative index or one not below files.x().
            if (index < 0 || index >= files.x()) {
                throw new ArchiveException("Index out of range");
            }
            long length = files.d(index).DataLength;
            return length;
        }
    }
}
