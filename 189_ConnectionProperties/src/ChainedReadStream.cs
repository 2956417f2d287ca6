/*
 * Presents the content of the entries listed in a folder's Tags, in that order, as one read-only
 * stream. Each Tags value indexes entryTable; an entry's data comes from its Content stream or,
 * when that is null, from the callback's YIn with the entry's Flags, and entries left without a
 * source are skipped. Read pulls from the current entry until its ContentLength is used up or its
 * source returns nothing. FinishEntry then writes the CRC and the real length back into the
 * FileEntry, and OpenNextEntry moves on. Every chunk returned is also passed to the callback's fW.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ChainedReadStream : System.IO.Stream, CoderInfo, IEntryLengthProvider
    {
        private FolderRecord folder = null;
        private EntryTable entryTable = null;
        private IArchiveCallback callback = null;
        /// <summary>
        /// Total bytes returned by Read across all entries; reported as Position.
        /// </summary>
        private long totalRead = 0;
        /// <summary>
        /// Sum of the bytes read from entries already finished; reported as Length.
        /// </summary>
        private long archiveOffset = 0;
        private ByteStream entryStream = null;
        private bool inEntry = false;
        /// <summary>
        /// Position within folder.Tags, not an index into entryTable.
        /// </summary>
        private int currentIndex = 0;


        private byte[] singleByte = new byte[1];
        private Crc32 crc = new Crc32();

        /// <summary>
        /// entryRead counts bytes taken from the current entry; entrySize is the length expected
        /// from its ContentLength.
        /// </summary>
        private long entryRead = 0;
        private long entrySize = 0;

        public ChainedReadStream(FolderRecord ze, EntryTable ft, IArchiveCallback SO)
        {
            this.callback = SO;
            this.folder = ze;
            this.entryTable = ft;
        }
        public override int Read(byte[] buf, int ofs, int len)
        {
            int read_bytes = 0;
            // Returns after the first chunk from any entry, so one call never spans two entries;
            // the result is 0 only when len is 0 or every entry is used up.
            while (this.currentIndex < this.folder.Tags.Q() && len > 0)
            {
                if (this.inEntry)
                {
                    if (this.entryStream != null)
                    {
                        int count = 0;
                        // Caps the request at what the entry has left; e.g. entrySize 100,
                        // entryRead 90 and len 50 ask the source for 10.
                        long num = this.entrySize - entryRead;
                        if (num > len)
                        {
                            num = len;
                        }

                        try
                        {
                            count = this.entryStream.MU(buf, ofs, (int)num);
                            if (count > 0)
                            {
                                crc.Update(buf, (uint)ofs, (uint)count);
                                entryRead += count;
                                this.totalRead += count;
                            }

                        }
                        catch (System.IO.IOException e)
                        {
                            throw new EdiException(e);
                        }

                        // A source that ends early also finishes the entry, so the recorded length
                        // becomes the number of bytes actually read.
                        if (count <= 0 || entryRead >= entrySize)
                        {
                            this.FinishEntry();
                        }
                        if (count <= 0)
                        {
                            // An empty read moves on to the next entry instead of returning 0,
                            // which a caller would take as end of stream.
                            continue;
                        }
                        read_bytes = count;

                        callback.fW(buf, ofs, read_bytes);
                    }
                    break;
                }
                else
                {
                    this.OpenNextEntry();
                }
            }


            return read_bytes;
        }
        private void FinishEntry()
        {
            // Adds the current entry's bytes even when no entry is open, in which case entryRead
            // is 0 after the resets below.
            this.archiveOffset = this.archiveOffset + entryRead;
            if (this.entryStream != null)
            {
                try
                {
                    this.inEntry = false;
                    this.entryStream.ZL();
                    this.entryStream = null;

                    // A file's data may be stored after the central directory,
                    // so the current index can exceed the number of entries.
                    if (this.currentIndex >= 0 && this.currentIndex < this.folder.Tags.Q())
                    {
                        var file = this.entryTable.k(this.folder.Tags.a(this.currentIndex));
                        file.Checksum = (int)this.crc.Finish();
                        file.IsFinalized = true;
                        // Overwrites the table's length with the count actually read, which can be
                        // smaller than the expected size.
                        file.ContentLength = entryRead;
                    }
                }
                catch (System.IO.IOException e)
                {
                    throw new EdiException(e);
                }
            }

            this.currentIndex++;

            this.entrySize = 0;
            this.entryRead = 0;


        }

        public long GetTotalRead()
        {
            long vptr_pos = totalRead;
            return vptr_pos;
        }


        public long GetArchiveOffset()
        {
            long s = this.archiveOffset;
            return s;
        }
        public ByteStream AsStreamInterface()
        {
            ByteStream me = this;
            return me;
        }

        public override void Close()
        {
            // Finishes the current entry, recording the CRC and length of what has been read from
            // it so far.
            this.FinishEntry();
        }

        private void OpenNextEntry()
        {
            // Resets the per-entry CRC and counters before searching for the next entry that has a
            // source.
            this.crc.Reset();
            this.entryRead = 0L;
            this.entrySize = 0L;
            while (this.currentIndex < this.folder.Tags.Q())
            {
                int file_idx = this.folder.Tags.a(this.currentIndex);

                FileEntry file = entryTable.k(file_idx);
                if (file.Content != null)
                {
                    this.entryStream = file.Content;
                }
                else
                {
                    this.entryStream = this.callback.YIn(file.Flags);
                }

                if (this.entryStream != null)
                {
                    this.inEntry = true;
                    this.entrySize = file.ContentLength;
                    break;
                }

                // An entry whose Content is null and for which YIn returns null is skipped without
                // being finalized.
                this.currentIndex++;
            }
        }

        public override bool CanRead
        {
            get
            {
                bool r;
                r = true;
                return r;
            }
        }
        public override bool CanSeek
        {
            get
            {
                bool r;
                r = false;
                return r;
            }
        }
        public override bool CanWrite
        {
            get
            {
                bool r;
                r = false;
                return r;
            }
        }
        public override void Flush()
        {
        }
        public override long Length
        {
            get
            {
                long r;
                r = this.GetArchiveOffset();
                return r;
            }
        }
        public override long Position
        {
            get
            {
                long r;
                r = this.GetTotalRead();
                return r;
            }
            set
            {
            }
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException("no need to implement");
        }
        public override void SetLength(long value)
        {
            throw new System.NotSupportedException("no need to implement");
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException("no need to implement");
        }
        public long GetEntryLength(int idx)
        {
            // Rejects idx below 0 or not below entryTable.Q() with EdiException; idx indexes
            // entryTable directly, not Tags.
            if (idx < 0 || idx >= this.entryTable.Q())
            {
                throw new EdiException("Index out of range");
            }
            return this.entryTable.k(idx).ContentLength;
        }
    }
}
