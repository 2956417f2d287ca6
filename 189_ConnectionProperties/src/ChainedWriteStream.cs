/*
 * Splits one incoming byte stream across the entries listed in a folder's Tags, giving each entry
 * exactly its ContentLength bytes in order. StartEntry gets the entry's output stream from the
 * callback's AT. Write forwards each chunk to that stream and to the callback's IO with the
 * entry's index, and FinishEntry reports the entry's CRC through An before advancing.
 * SkipEmptyEntries starts and finishes zero-length entries at once, so they still get their An
 * call.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ChainedWriteStream : System.IO.Stream, IOutStreamInfo
    {
        private ExtractCallbackBase callback = null;
        private FolderRecord folder = null;
        private EntryTable entryTable = null;
        private Crc32 crc = new Crc32();
        /// <summary>
        /// Set only through SetOutputLength and reported as Length; writing does not change it.
        /// </summary>
        private long outputLength = 0;
        private int currentIndex = 0;
        private long entryWritten = 0;
        /// <summary>
        /// Total bytes handed to entries; reported as Position.
        /// </summary>
        private long bytesWritten = 0;
        private bool inEntry = false;
        private long entryLength = 0;

        private ByteStream entryStream = null;


        public ChainedWriteStream(FolderRecord ze, EntryTable ft, ExtractCallbackBase so)
        {
            this.callback = so;
            this.folder = ze;
            this.entryTable = ft;
        }

        public override void Write(byte[] buf, int ofs, int len)
        {
            int ofs2 = ofs;
            // Stops once every entry is filled; any bytes left in this call are not passed on, and
            // no error is raised.
            while (this.currentIndex < this.folder.Tags.Q() && len != 0)
            {
                if (this.inEntry)
                {
                    long entry_remaining = this.entryLength - this.entryWritten;
                    // Takes the smaller of the input left and the entry's remaining room; e.g.
                    // entry length 100 with 70 written and len 50 gives 30, and the other 20 go to
                    // the next entry on the next pass.
                    long num = (len < entry_remaining) ? len : entry_remaining;
                    // When AT returned null, the bytes are still checksummed, reported through IO
                    // and counted.
                    if (this.entryStream != null)
                    {
                        try
                        {
                            this.entryStream.MA(buf, ofs2, (int)num);
                        }
                        catch (System.IO.IOException e)
                        {
                            throw new EdiException(e);
                        }
                    }
                    this.crc.Update(buf, (uint)ofs2, (uint)((long)num));

                    int file_idx = this.folder.Tags.a(this.currentIndex);
                    this.callback.IO(file_idx, buf, ofs2, (int)num);

                    ofs2 = (int)((long)ofs2 + num);
                    this.entryWritten += num;
                    this.bytesWritten += num;
                    entry_remaining -= num;
                    len = (int)((long)len - num);
                    if (entry_remaining == 0)
                    {
                        this.FinishEntry();
                        // Closing the empty entries that follow right away means they are reported
                        // even when no more data arrives.
                        this.SkipEmptyEntries();
                    }
                }
                else
                {
                    // Empty entries at the front are handled here, on the first Write that carries
                    // data; a Write with len 0 changes nothing.
                    this.SkipEmptyEntries();
                    this.StartEntry();
                }
            }

        }
        private void StartEntry()
        {
            this.entryWritten = 0;
            this.crc.Reset();

            // Past the last entry nothing is opened and inEntry stays false, which lets the Write
            // loop end.
            if (this.currentIndex >= this.folder.Tags.Q())
            {
                return;
            }
            int file_idx = this.folder.Tags.a(this.currentIndex);
            FileEntry file = this.entryTable.k(file_idx);

            this.entryLength = file.ContentLength;

            this.entryStream = this.callback.AT(file_idx, file.IsEncrypted);
            this.inEntry = true;
        }
        private void FinishEntry()
        {
            // end of the block
            int file_idx = this.folder.Tags.a(this.currentIndex);
            // Reads currentIndex before it is advanced, so the CRC is reported for the entry just
            // written.
            this.callback.An(file_idx, (int)this.crc.Finish());
            this.entryStream = null;
            this.currentIndex++;
            this.entryWritten = 0;
            this.entryLength = 0;
            this.inEntry = false;
        }
        private void SkipEmptyEntries()
        {
            while (this.currentIndex < this.folder.Tags.Q())
            {
                int file_idx = this.folder.Tags.a(this.currentIndex);
                FileEntry file = entryTable.k(file_idx);
                if (file.ContentLength != 0)
                {
                    break;
                }
                this.StartEntry();
                this.FinishEntry();
            }
        }

        public override void Close()
        {
            try
            {
                // After base.Close the cursor returns to the first entry; an IOException from
                // base.Close is wrapped in EdiException.
                base.Close();
            }
            catch (System.IO.IOException e)
            {
                throw new EdiException(e);
            }
            this.entryStream = null;
            this.currentIndex = 0;
            this.entryWritten = 0;
            this.entryLength = 0;
            this.inEntry = false;
        }
        public long GetOutputLength()
        {
            long r = outputLength;
            return r;
        }
        public void SetOutputLength(long length)
        {
            outputLength = length;
        }
        public ByteStream AsStreamInterface()
        {
            ByteStream r = this;
            return r;
        }
        public int GetStartDiskNumber()
        {
            int r = 0;
            return r;
        }
        public long GetBytesWritten()
        {
            long r = bytesWritten;
            return r;
        }

        public override void Flush()
        {
        }
        public override bool CanRead
        {
            get
            {
                bool r;
                r = false;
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
                r = true;
                return r;
            }
        }
        public override long Length
        {
            get
            {
                long r;
                r = this.GetOutputLength();
                return r;
            }
        }
        public override long Position
        {
            get
            {
                long r;
                r = this.GetBytesWritten();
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
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException("no need to implement");
        }
    }
}
