/*
 * Reassembles a byte stream from chunks that arrive at arbitrary offsets. y returns -1 for a chunk
 * wholly before offset, 0 when it continues the stream, after which D gives the newly contiguous
 * bytes, or 1 when it is parked in the start-ordered pending list.
 */
namespace owo230N
{
    sealed class NeO
    {
        public long i()
        {
            return offset;
        }
        
        public byte[] D()
        {
            return ready;
        }

        public int y(long start, byte[] data)
        {
            ready = null;
            long from = start;
            long length = data.Length;

            if (from + length <= offset) return -1;

            // A chunk straddling offset is cut down to its unseen part; offset 100 and a 20-byte
            // chunk at 90 give skip 10, length 10 and from 100.
            if (from < offset)
            {
                int skip = (int)(offset - from);
                length -= skip;
                data = JTr.K(data, skip, (int)length);
                from = offset;
            }

            if (from == offset)
            {
                // Delivers at once only when no pending chunk starts at or before the chunk's end.
                // A pending chunk that starts exactly at the end is merged below.
                if (pending.D() || ((Segment)pending.i().d).Start > from + length)
                {
                    offset += length;
                    ready = data;

                    return 0;
                }

                JTI joined = new JTI();
                joined.B(data);

                long end = from + length;
                NeJ.mF node = pending.i();
                while (node != null)
                {
                    Segment segment = (Segment)node.d;
                    if (end < segment.Start) break;
                    // Pending chunks that end within end are skipped, and a chunk reaching past
                    // end adds its bytes from overlap onward. With offset 100, a 15-byte chunk,
                    // and a pending 20-byte chunk at 110, overlap is 5 and end becomes 130.
                    if (end < segment.End())
                    {
                        int overlap = (int)(end - segment.Start);
                        joined.J(segment.Data, overlap, segment.Data.Length);
                        end = segment.End();
                    }
                    node = node.q;
                }

                if (node != null) pending.zh(node);
                else pending.y();

                offset = end;
                ready = joined.i();
                return 0;
            }

            Segment later = new Segment(from, data);
            pending.c(from, later);
            return 1;
        }
        
        public void H()
        {
            offset = 0;
            pending.y();
            ready = null;
        }
        
        private long offset = 0;
        private NeI pending = new NeI();

        private byte[] ready = null;

        private sealed class Segment
        {
            public long Start = 0;
            public byte[] Data = null;

            public Segment(long start, byte[] data)
            {
                Start = start;
                Data = data;
            }

            public long End()
            {
                return Start + ((Data == null) ? 0 : Data.Length);
            }
        }
    }
}
