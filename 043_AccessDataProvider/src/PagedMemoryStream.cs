/*
 * Keeps a stream's bytes in memory as fixed 4096-byte pages held in the page table B, with r as
 * the length that GetLength reports and F as the cursor. ReadChunk and WriteChunk call the
 * positional ReadAt and WriteAt and then move F, and the buffer-array methods loop over those
 * chunk calls. Every growth goes through EnsureCapacity, which allocates pages only from the page
 * at r up to the requested end. That is why callers raise r once bytes land. SetLength can only
 * shrink, and Reset swaps in the shared empty table G.
 */
using System;

namespace AccessDataProvider {
    internal partial class PagedMemoryStream : ByteStreamBase {
        /// <summary>
        /// Integer division picks the page: position 5000 gives page 1.
        /// </summary>
        private static int PageIndex(long position) {
            int index = (int)(position / 4096L);
            return index;
        }
        /// <summary>
        /// Position 5000 gives offset 904 within page 1.
        /// </summary>
        private static int PageOffset(long position) {
            int offset = (int)(position % 4096L);
            return offset;
        }
        /// <summary>
        /// Rounds up to whole pages: size 4096 gives 1, size 4097 gives 2, and size 0 gives 0.
        /// </summary>
        private static int PageCount(long size) {
            int count = PageIndex(size + 4096L - 1L);
            return count;
        }
        public override ITextWriter GetHandle() {
            ITextWriter handle = e;
            return handle;
        }
        /// <summary>
        /// F moves only on a positive read, so the -1 end marker leaves the cursor where it was.
        /// </summary>
        public override int ReadChunk(BufferView buffer) {
            int read = ReadAt(buffer, F);
            if (read > 0) {
                F += read;
            }
            int result = read;
            return result;
        }
        public override int ReadAt(BufferView buffer, long position) {
            // Reading at or past the length returns -1 rather than 0.
            if (position >= this.r) {
                return -1;
            }
            // The amount is clamped so the read never runs past r.
            int total = (int)System.Math.Min((long)buffer.F(), this.r - position);
            int remaining = total;
            // Copies page by page: 200 bytes from position 4000 take 96 bytes from page 0, then
            // 104 bytes from page 1 at offset 0.
            while (remaining > 0) {
                byte[] page = this.B[PageIndex(position)];
                int offset = PageOffset(position);
                int count = System.Math.Min(remaining, 4096 - offset);
                buffer.HP(page, offset, count);
                remaining -= count;
                position += count;
            }
            int result = total;
            return result;
        }
        public override int WriteChunk(BufferView buffer) {
            int written = WriteAt(buffer, F);
            F += written;
            int result = written;
            return result;
        }
        public override int WriteAt(BufferView buffer, long position) {
            int total = buffer.F();
            long end = position + total;
            // Pages must exist up to end before the loop indexes B.
            this.EnsureCapacity(end);
            int remaining = total;
            while (remaining > 0) {
                byte[] page = this.B[PageIndex(position)];
                int offset = PageOffset(position);
                int count = System.Math.Min(remaining, 4096 - offset);
                buffer.Hv(page, offset, count);
                remaining -= count;
                position += count;
            }
            // Writing inside the current length leaves r unchanged.
            if (end > this.r) {
                this.r = end;
            }
            int result = total;
            return result;
        }
        public override long GetPosition() {
            long position = F;
            return position;
        }
        /// <summary>
        /// A position past the length is allowed: a read there returns -1, and a write there
        /// extends the stream.
        /// </summary>
        public override ByteStreamBase SeekPosition(long position) {
            if (position < 0L) {
                throw new System.ArgumentException("negative position");
            }
            F = position;
            ByteStreamBase result = this;
            return result;
        }
        public override long GetLength() {
            long length = this.r;
            return length;
        }
        public override ByteStreamBase SetLength(long size) {
            if (size < 0L) {
                throw new System.ArgumentException("negative size");
            }
            if (size < this.r) {
                // Shrinking drops every page that lies wholly past the new size. A kept page has
                // its bytes beyond the size cleared, so a later write past the size leaves zeros.
                // Growing never changes the length here.
                if (PageOffset(size) > 0) {
                    System.Array.Clear(this.B[PageIndex(size)], PageOffset(size), 4096 - PageOffset(size));
                }
                for (int index = PageCount(size); index < PageCount(this.r); index++) {
                    this.B[index] = null;
                }
                this.r = size;
            }
            // The cursor is pulled back to the new size if it lay beyond it.
            F = System.Math.Min(size, F);
            ByteStreamBase result = this;
            return result;
        }
        /// <summary>
        /// Has no effect.
        /// </summary>
        public override void FlushBuffers(bool flag) {
        }
        /// <summary>
        /// Fills pages straight from source, starting at position, without using or moving F, and
        /// returns the bytes copied so far as soon as the source returns zero or less.
        /// </summary>
        public override long CopyFrom(IRangeSource source, long position, long count) {
            int pageIndex = PageIndex(position);
            int offset = PageOffset(position);
            long copied = 0L;
            while (count > 0L) {
                // Only the page holding the next byte must exist.
                this.EnsureCapacity(position + copied + 1L);
                // A chunk never crosses a page end: starting at offset 4000 it takes at most 96
                // bytes.
                int chunk = (int)System.Math.Min(count, (long)(4096 - offset));
                BufferView view = BufferView.b(this.B[pageIndex], offset, chunk);
                do {
                    int read = source.ReadChunk(view);
                    if (read <= 0) {
                        return copied;
                    }
                    copied += read;
                    count -= read;
                    // r has to rise as bytes arrive. Otherwise the next EnsureCapacity call would
                    // start allocating from the old length and replace the page just filled with a
                    // blank one.
                    this.r = System.Math.Max(this.r, position + copied);
                } while (view.A());
                pageIndex++;
                offset = 0;
            }
            long result = copied;
            return result;
        }
        protected override void Reset() {
            this.B = PagedMemoryStream.G;
            this.r = (this.F = 0L);
        }
        /// <summary>
        /// Returns early when size is within r. Otherwise, if the table is too short, it grows from
        /// at least 128 slots, doubling as needed: 300 pages gives 128, then 256, then 512. Only
        /// the pages that already existed are copied over, and each new slot gets a fresh zeroed
        /// page.
        /// </summary>
        private void EnsureCapacity(long size) {
            if (size <= this.r) {
                return;
            }
            int needed = PageCount(size);
            int existing = PageCount(this.r);
            if (needed > this.B.Length) {
                int capacity = System.Math.Max(this.B.Length, 128);
                while (capacity < needed) {
                    capacity <<= 1;
                }
                byte[][] pages = new byte[capacity][];
                ArrayCopier.V(this.B, 0, pages, 0, existing);
                this.B = pages;
            }
            for (int index = existing; index < needed; index++) {
                this.B[index] = new byte[4096];
            }
        }
        public override long WriteBuffers(BufferView[] buffers, int start, int count) {
            long total = 0L;
            for (int index = start; index < start + count; index++) {
                total += (long)this.WriteChunk(buffers[index]);
            }
            long result = total;
            return result;
        }
        /// <summary>
        /// Once F reaches r before a buffer, the method returns the total read so far, or -1 if
        /// nothing was read.
        /// </summary>
        public override long ReadBuffers(BufferView[] buffers, int start, int count) {
            long total = 0L;
            for (int index = start; index < start + count; index++) {
                if (F >= this.r) {
                    long partial = (total > 0L) ? total : -1L;
                    return partial;
                }
                total += (long)this.ReadChunk(buffers[index]);
            }
            long result = total;
            return result;
        }

        /// <summary>
        /// G has length 0, so after Reset the first growth always builds a new table and never
        /// writes into the shared one.
        /// </summary>
        static PagedMemoryStream() {
            PagedMemoryStream.G = new byte[0][];
        }
    }
}
