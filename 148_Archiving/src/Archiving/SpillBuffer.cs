/*
 * Byte store that keeps its data either in an in-memory ArrayComparer or in a TempFileStream, and
 * hides which one behind single-byte write and read calls. The (directory, name) constructor picks
 * the mode through OpenStorage: memory when the directory's j() is 0, otherwise a file under that
 * directory opened "rw". The (path) constructor instead opens an existing file with mode "r". Data
 * goes in through AppendBytes, Append, WriteOneByte or an OpenWriter stream, and comes out through
 * NextByte, CopyTo or an OpenReader stream. All of these share the owner's mode, stream and
 * readPosition; CopyTo rewinds on its own, while NextByte and OpenReader continue from wherever
 * reading last stopped.
 */
using System;
using System.IO;

namespace Archiving
{
    internal sealed class SpillBuffer
    {
        /// <summary>
        /// Holds the bytes in memory mode; reads and size queries ignore it while inMemory is
        /// false.
        /// </summary>
        private ArrayComparer memoryBuffer = new ArrayComparer();

        /// <summary>
        /// Selects the store for every read, write and size call; the path constructor sets it
        /// false and OpenStorage recomputes it.
        /// </summary>
        private bool inMemory = true;

        /// <summary>
        /// When its j() is 0, OpenStorage stays in memory; set by the (directory, name) constructor
        /// and by AddSourcePath.
        /// </summary>
        private TextBuffer tempDirectory = new TextBuffer();

        /// <summary>
        /// Name passed to FileHelper.BQ; when its j() is 0, OpenStorage fills it with a generated
        /// identifier, so later OpenStorage calls reuse that same name.
        /// </summary>
        private TextBuffer tempName = new TextBuffer();

        /// <summary>
        /// Path that Close hands to FileHelper before calling e(); OpenStorage sets it from
        /// tempFile.NM() after opening the stream.
        /// </summary>
        private TextBuffer tempFilePath = new TextBuffer();

        /// <summary>
        /// Null in memory mode; also set back to null in PrepareForWrite for a path-opened buffer
        /// before OpenStorage runs.
        /// </summary>
        private TempFileStream fileStream = null;

        /// <summary>
        /// Read offset into memoryBuffer; only NextByte in memory mode advances it, and file-mode
        /// reads do not move it.
        /// </summary>
        private long readPosition = 0L;

        /// <summary>
        /// True only when OpenStorage created the file; it decides whether PrepareForWrite calls
        /// b(0L) on the stream and whether Close calls e() on the file path.
        /// </summary>
        private bool isTempFile = false;

        /// <summary>
        /// Both strings are stored before OpenStorage, which reads them to choose between memory
        /// and a file in the directory.
        /// </summary>
        public SpillBuffer(string directory, string name)
        {
            this.tempDirectory.dRo(directory);
            this.tempName.dRo(name);
            this.OpenStorage();
        }

        /// <summary>
        /// OpenStorage is not called here, so tempFilePath stays unset and Close never calls e()
        /// for this file.
        /// </summary>
        public SpillBuffer(string path)
        {
            this.inMemory = false;
            this.isTempFile = false;
            this.fileStream = new TempFileStream(path, "r");
        }

        /// <summary>
        /// Puts both cursors at the start: readPosition for memory mode and, when a stream is open,
        /// c(0L) on it. CopyTo depends on this to copy from offset 0.
        /// </summary>
        public void Rewind()
        {
            this.readPosition = 0L;
            bool flag = this.fileStream != null;
            if (flag)
            {
                this.fileStream.c(0L);
            }
        }

        /// <summary>
        /// Resets the store before a fresh write, with one path per mode: memory mode calls K() and
        /// sets readPosition to 0; a temp file gets b(0L) on its existing stream; a path-opened
        /// file is closed with A() and OpenStorage then picks memory or a new file from
        /// tempDirectory, which for that constructor only AddSourcePath sets.
        /// </summary>
        public void PrepareForWrite()
        {
            bool flag = this.inMemory;
            if (flag)
            {
                this.memoryBuffer.K();
                this.readPosition = 0L;
            }
            else
            {
                flag = this.isTempFile;
                if (flag)
                {
                    flag = this.fileStream != null;
                    if (flag)
                    {
                        this.fileStream.b(0L);
                    }
                }
                else
                {
                    flag = this.fileStream != null;
                    if (flag)
                    {
                        // Any exception from closing the "r" stream is swallowed so that
                        // OpenStorage still runs and the buffer gets a writable store.
                        try
                        {
                            this.fileStream.A();
                            this.fileStream = null;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    this.OpenStorage();
                }
            }
        }

        /// <summary>
        /// Calls K() and resets readPosition in every mode, then A() on any open stream, and for a
        /// temp file e() on a FileHelper for tempFilePath. An IOException is swallowed; if A()
        /// throws one, e() is skipped.
        /// </summary>
        public void Close()
        {
            this.memoryBuffer.K();
            this.readPosition = 0L;
            bool flag = this.fileStream != null;
            if (flag)
            {
                try
                {
                    this.fileStream.A();
                    flag = this.isTempFile;
                    if (flag)
                    {
                        new FileHelper(this.tempFilePath.y()).e();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Memory mode compares w() with 0. In file mode a missing stream counts as empty, a temp
        /// file is empty when U() is 0 or U() throws IOException, and a path-opened file is always
        /// reported non-empty without checking its size.
        /// </summary>
        public bool IsEmpty()
        {
            bool flag = this.inMemory;
            bool result;
            if (flag)
            {
                result = (this.memoryBuffer.w() == 0);
            }
            else
            {
                flag = (this.fileStream == null);
                if (flag)
                {
                    result = true;
                }
                else
                {
                    flag = this.isTempFile;
                    if (flag)
                    {
                        try
                        {
                            result = (this.fileStream.U() == 0L);
                        }
                        catch (IOException)
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Rewinds first so the whole content is copied, then pulls chunks of up to 4096 bytes
        /// through a new OpenReader stream and passes each to target.s with the count read.
        /// Example: if every dgC call fills the buffer, 10000 stored bytes arrive as 4096, 4096 and
        /// 1808, and the fourth call ends the loop by returning 0 or less.
        /// </summary>
        public void CopyTo(ArrayComparer target)
        {
            this.Rewind();
            NativeStream reader = this.OpenReader();
            byte[] buffer = new byte[4096];
            for (; ; )
            {
                int bytesRead = reader.dgC(buffer);
                bool flag = bytesRead <= 0;
                if (flag)
                {
                    break;
                }
                target.s(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// Runs PrepareForWrite first, so every call applies that per-mode reset (K(), b(0L) or
        /// reopening) before writing; OpenWriter and WriteOneByte write without it. The bytes then
        /// go through a new writer via kE(data, offset, count).
        /// </summary>
        public void AppendBytes(byte[] data, int offset, int count)
        {
            this.PrepareForWrite();
            this.OpenWriter().kE(data, offset, count);
        }

        /// <summary>
        /// Writes the whole array; a null data throws NullReferenceException at data.Length.
        /// </summary>
        public void Append(byte[] data)
        {
            this.AppendBytes(data, 0, data.Length);
        }

        /// <summary>
        /// Every writer byte ends here. Memory mode passes the value to y with 1; file mode passes
        /// it to s on fileStream, which must already be set because, unlike the read and size
        /// methods, this one does no null check.
        /// </summary>
        public void WriteOneByte(int value)
        {
            bool flag = this.inMemory;
            if (flag)
            {
                this.memoryBuffer.y(value, 1);
            }
            else
            {
                this.fileStream.s(value);
            }
        }

        /// <summary>
        /// Returns the next byte as 0..255, or -1 at the end. In memory mode it reads at
        /// readPosition and advances it, and the 255 mask keeps a stored byte from looking like the
        /// end marker: a value of -1 from YA becomes 255. In file mode it returns M() unchanged and
        /// readPosition stays put; with no stream it returns -1.
        /// </summary>
        public int NextByte()
        {
            int result = -1;
            bool flag = this.inMemory;
            if (flag)
            {
                flag = (this.readPosition < this.memoryBuffer.w());
                if (flag)
                {
                    result = (255 & this.memoryBuffer.YA((int)this.readPosition));
                    this.readPosition += 1L;
                }
            }
            else
            {
                flag = (this.fileStream != null);
                if (flag)
                {
                    result = this.fileStream.M();
                }
            }
            return result;
        }

        /// <summary>
        /// Byte count of the store: w() in memory mode, U() of the stream in file mode, and 0 when
        /// no stream is open or U() throws IOException. Both wrappers use it as Length and the
        /// writer also uses it as Position.
        /// </summary>
        public long TotalLength()
        {
            bool flag = this.inMemory;
            long result;
            if (flag)
            {
                result = this.memoryBuffer.w();
            }
            else
            {
                flag = (this.fileStream != null);
                if (flag)
                {
                    try
                    {
                        result = this.fileStream.U();
                    }
                    catch (IOException)
                    {
                        result = 0L;
                    }
                }
                else
                {
                    result = 0L;
                }
            }
            return result;
        }

        /// <summary>
        /// With a tempDirectory j() of 0 it only sets inMemory. Otherwise it switches to temp-file
        /// mode, generates a name through WsSecurityUtil.GenerateIdentifier if none was given, gets
        /// a FileHelper from FileHelper.BQ(name, "as4temp", directory), opens it with mode "rw" and
        /// records NM() as the path.
        /// </summary>
        private void OpenStorage()
        {
            bool flag = this.tempDirectory.j() == 0;
            if (flag)
            {
                this.inMemory = true;
            }
            else
            {
                this.inMemory = false;
                this.isTempFile = true;
                flag = (this.tempName.j() == 0);
                if (flag)
                {
                    this.tempName.dRo(WsSecurityUtil.GenerateIdentifier());
                    // Overwritten at the end of this method by tempFile.NM().
                    this.tempFilePath.dRo(this.tempName.ToString());
                }
                FileHelper tempFile = FileHelper.BQ(this.tempName.ToString(), "as4temp", new FileHelper(this.tempDirectory.ToString()));
                this.fileStream = new TempFileStream(tempFile, "rw");
                this.tempFilePath.dRo(tempFile.NM());
            }
        }

        /// <summary>
        /// Only sets tempDirectory; the store changes at the next OpenStorage, which
        /// PrepareForWrite reaches on a path-opened buffer.
        /// </summary>
        public void AddSourcePath(string path)
        {
            this.tempDirectory.dRo(path);
        }

        /// <summary>
        /// Each call wraps this buffer in a new SpillBufferWriter; writers keep no state of their
        /// own, so several writers all write through WriteOneByte into the same store.
        /// </summary>
        public NativeStream OpenWriter()
        {
            NativeStream writer = (NativeStream)(Stream)new SpillBuffer.SpillBufferWriter(this);
            return writer;
        }

        /// <summary>
        /// Readers share the owner's readPosition or file stream, so two readers interleave instead
        /// of each seeing the whole content.
        /// </summary>
        public NativeStream OpenReader()
        {
            NativeStream reader = (NativeStream)(Stream)new SpillBuffer.SpillBufferReader(this);
            return reader;
        }

        /// <summary>
        /// Write-only, non-seekable Stream over the owner; it hands data over one byte at a time
        /// and never calls PrepareForWrite.
        /// </summary>
        internal sealed class SpillBufferWriter : Stream
        {
            public SpillBufferWriter(SpillBuffer owner)
            {
                this.owner = owner;
            }

            public void PutByte(int value)
            {
                this.owner.WriteOneByte(value);
            }

            /// <summary>
            /// Forwards buffer[offset] through buffer[offset + count - 1] one byte each, so count 0
            /// writes nothing. There is no bounds check up front, so a range past the array end
            /// throws IndexOutOfRangeException after the earlier bytes were already written.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
                for (int i = offset; i < offset + count; i++)
                {
                    this.PutByte((int)buffer[i]);
                }
            }

            private SpillBuffer owner;

            public override bool CanRead
            {
                get
                {
                    bool result = false;
                    return result;
                }
            }

            public override bool CanSeek
            {
                get
                {
                    bool result = false;
                    return result;
                }
            }

            public override bool CanWrite
            {
                get
                {
                    bool result = true;
                    return result;
                }
            }

            /// <summary>
            /// Nothing to flush: each byte is passed to the owner inside Write.
            /// </summary>
            public override void Flush()
            {
            }

            public override long Length
            {
                get
                {
                    long result = this.owner.TotalLength();
                    return result;
                }
            }

            /// <summary>
            /// The writer keeps no offset of its own, so its position is reported as the store's
            /// TotalLength.
            /// </summary>
            public override long Position
            {
                get
                {
                    long result = this.owner.TotalLength();
                    return result;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Read-only, non-seekable Stream over the owner's NextByte.
        /// </summary>
        internal sealed class SpillBufferReader : Stream
        {
            public SpillBufferReader(SpillBuffer owner)
            {
                this.owner = owner;
            }

            public int ReadNextByte()
            {
                int result = this.owner.NextByte();
                return result;
            }

            /// <summary>
            /// Copies up to count bytes from NextByte and stops at the first -1, returning how many
            /// were copied, so 0 means end of data as Stream callers expect. Example: with 10 bytes
            /// left and count 4096 it returns 10, and the next call returns 0.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                int bytesRead = 0;
                int i = offset;
                while (i < offset + count)
                {
                    int value = this.ReadNextByte();
                    bool flag = value < 0;
                    if (flag)
                    {
                        break;
                    }
                    buffer[i] = (byte)value;
                    bytesRead++;
                    i++;
                }
                int result = bytesRead;
                return result;
            }

            private SpillBuffer owner;

            public override bool CanRead
            {
                get
                {
                    bool result = true;
                    return result;
                }
            }

            public override bool CanSeek
            {
                get
                {
                    bool result = false;
                    return result;
                }
            }

            public override bool CanWrite
            {
                get
                {
                    bool result = false;
                    return result;
                }
            }

            public override void Flush()
            {
            }

            public override long Length
            {
                get
                {
                    long result = this.owner.TotalLength();
                    return result;
                }
            }

            /// <summary>
            /// Shows the owner's readPosition, which only NextByte in memory mode moves; over a
            /// file it does not follow the bytes read.
            /// </summary>
            public override long Position
            {
                get
                {
                    long readPosition = this.owner.readPosition;
                    return readPosition;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }
        }
    }
}
