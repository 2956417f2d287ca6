/*
 * Write-only stream that splits one continuous byte sequence across the entries listed in
 * folder.BindIndices, giving each entry exactly its DataLength bytes. For each entry, OpenEntry
 * gets a target from writer.OJ. Written bytes go to that target when it is not null, to crc.Y, and
 * to writer.Qh with the entry's file index. CloseEntry then hands crc.U to writer.OM and advances
 * index. Entries with DataLength 0 are opened and closed at once by SkipEmptyEntries, so they
 * still get their OM call. Bytes supplied after the last entry is filled are not written anywhere.
 */
using System;
using System.IO;

namespace DataProvider
{
    internal sealed class EntryWriteStream : Stream, IDataSink2
    {
        private IArchiveWriter writer = null;
        private FolderData folder = null;
        private FileCollection files = null;
        private Crc322 crc = new Crc322();
        private long totalLength = 0L;
        private int index = 0;
        private long entryBytesWritten = 0L;
        private long bytesWritten = 0L;
        private bool entryOpen = false;
        private long entryLength = 0L;
        private StreamWrapper entryStream = null;

        public EntryWriteStream(FolderData folder, FileCollection files, IArchiveWriter writer) {
            this.writer = writer;
            this.folder = folder;
            this.files = files;
        }
        public override void Write(byte[] buffer, int offset, int count) {
            int num = offset;
            while (count != 0) {
                if (index >= folder.BindIndices.x()) {
                    break;
                }
                if (entryOpen) {
                    // Suppose an entry of 100 bytes has 90 written and count is 25. Then num3 is
                    // 10, the entry closes, and the remaining 15 go to the next non-empty entry on
                    // the next loop pass.
                    long num2 = entryLength - entryBytesWritten;
                    // num3 never exceeds count, so the int casts below cannot truncate.
                    long num3 = count < num2 ? count : num2;
                    if (entryStream != null) {
                        try {
                            entryStream.WriteRange(buffer, num, (int)num3);
                        } catch (IOException innerException) {
                            throw new ArchiveException(innerException);
                        }
                    }
                    crc.Y(buffer, (uint)num, (uint)num3);
                    int x = folder.BindIndices.Y(index);
                    writer.Qh(x, buffer, num, (int)num3);
                    num += (int)num3;
                    entryBytesWritten += num3;
                    bytesWritten += num3;
                    num2 -= num3;
                    count -= (int)num3;
                    // After closing a full entry, zero-length entries that follow it are closed in
                    // order straight away.
                    if (num2 == 0L) {
                        CloseEntry();
                        SkipEmptyEntries();
                    }
                } else {
                    // With no entry open, zero-length entries are skipped first. If index then
                    // runs past the end, OpenEntry returns without opening anything and the loop
                    // breaks.
                    SkipEmptyEntries();
                    OpenEntry();
                }
            }
        }
        private void OpenEntry() {
            entryBytesWritten = 0L;
            // OpenEntry is also used by SkipEmptyEntries for zero-length entries, so each one
            // still gets its own writer.OJ call.
            crc.K();
            if (index >= folder.BindIndices.x()) {
                return;
            }
            int x = folder.BindIndices.Y(index);
            ZipEntry entry = files.d(x);
            entryLength = entry.DataLength;
            entryStream = writer.OJ(x, entry.IsDone);
            entryOpen = true;
        }
        private void CloseEntry() {
            // BindIndices.Y(index) is read without a range check. Both callers only reach here
            // with index in range: Write when an entry is open, and SkipEmptyEntries inside its
            // bound.
            int x = folder.BindIndices.Y(index);
            writer.OM(x, (int)crc.U());
            entryStream = null;
            index++;
            entryBytesWritten = 0L;
            entryLength = 0L;
            entryOpen = false;
        }
        private void SkipEmptyEntries() {
            while (index < folder.BindIndices.x()) {
                int x = folder.BindIndices.Y(index);
                ZipEntry entry = files.d(x);
                if (entry.DataLength != 0L) {
                    break;
                }
                OpenEntry();
                CloseEntry();
            }
        }
        /// <summary>
        /// Resets index, so a later Write starts again at the first entry; bytesWritten and
        /// totalLength are left as they are.
        /// </summary>
        public override void Close() {
            try {
                base.Close();
            } catch (IOException innerException) {
                throw new ArchiveException(innerException);
            }
            entryStream = null;
            index = 0;
            entryBytesWritten = 0L;
            entryLength = 0L;
            entryOpen = false;
        }
        public long GetTotalLength() {
            long length = totalLength;
            return length;
        }
        public void SetTotalLength(long length) {
            totalLength = length;
        }
        public StreamWrapper AsCprHandle() {
            StreamWrapper handle = (StreamWrapper)(Stream)this;
            return handle;
        }
        public int GetPadding() {
            int result = 0;
            return result;
        }
        public long GetBytesWritten() {
            long written = bytesWritten;
            return written;
        }
        public override void Flush() {
        }
        public override bool CanRead {
            get {
                return false;
            }
        }
        public override bool CanSeek {
            get {
                return false;
            }
        }
        public override bool CanWrite {
            get {
                return true;
            }
        }
        public override long Length {
            get {
                return GetTotalLength();
            }
        }
        public override long Position {
            get {
                return GetBytesWritten();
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
        public override int Read(byte[] buffer, int offset, int count) {
            throw new NotSupportedException("no need to implement");
        }
    }
}
