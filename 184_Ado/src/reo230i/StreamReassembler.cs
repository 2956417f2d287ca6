/*
 * Reassembles a byte stream from pieces that may arrive out of order or overlap, with offset
 * marking the next byte expected. When a piece extends the stream, Add delivers its bytes through
 * Ready and merges any buffered segments they now reach. Otherwise the piece is stored in pending,
 * sorted by start. Ready is cleared on every Add, so it must be read right after an Add that
 * returns 0.
 */
namespace reo230i
{
    sealed class StreamReassembler
    {
        private long offset = 0;
        private SortedNodeList pending = new SortedNodeList();
        private byte[] ready = null;

        public long Offset()
        {
            long result = offset;
            return result;
        }

        public byte[] Ready()
        {
            byte[] result = ready;
            return result;
        }

        public int Add(long start, byte[] data)
        {
            // Returns -1 when the piece lies wholly before offset, 0 when bytes were delivered and
            // 1 when the piece was buffered.
            ready = null;
            long position = start;
            long length = (long)data.Length;
            if (position + length <= offset)
            {
                return -1;
            }
            if (position < offset)
            {
                // Trims the prefix that was already delivered: with offset 100, a 30-byte piece at
                // 90 loses 10 bytes and becomes 20 bytes starting at 100.
                int skip = (int)(offset - position);
                length -= skip;
                data = jIs.k(data, skip, (int)length);
                position = offset;
            }
            if (position == offset)
            {
                // No buffered segment touches the piece's end, so the piece is delivered as it is.
                if (pending.IsEmpty() || ((StreamReassembler.Segment)pending.First().Value).Start > position + length)
                {
                    offset += length;
                    ready = data;
                    return 0;
                }
                jIa buffer = new jIa();
                buffer.H(data);
                long end = position + length;
                LinkedNodeList.Node node = pending.First();
                while (node != null)
                {
                    StreamReassembler.Segment segment = (StreamReassembler.Segment)node.Value;
                    if (end < segment.Start)
                    {
                        break;
                    }
                    // A segment lying wholly below end adds nothing; it is skipped here and
                    // removed with the rest. Trace: offset 0, pending 10..20, 15..30 and 40..50,
                    // then 12 bytes added at 0. end grows to 20 and then 30, the third segment
                    // stops the loop, and offset becomes 30.
                    if (end >= segment.Start && end < segment.End())
                    {
                        int from = (int)(end - segment.Start);
                        buffer.d(segment.Data, from, segment.Data.Length);
                        end = segment.End();
                    }
                    node = node.Next;
                }
                // node is the first segment after a gap; every segment before it was merged or
                // fully covered.
                if (node != null)
                {
                    pending.RemoveUntil(node);
                }
                else
                {
                    pending.Clear();
                }
                offset = end;
                ready = buffer.J();
                return 0;
            }
            // Pieces ahead of offset are stored untrimmed, and overlaps between them are resolved
            // during merging.
            StreamReassembler.Segment added = new StreamReassembler.Segment(position, data);
            pending.Insert(position, added);
            return 1;
        }

        public void Reset()
        {
            offset = 0;
            pending.Clear();
            ready = null;
        }

        sealed class Segment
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
                long end = Start + (Data == null ? 0 : Data.Length);
                return end;
            }
        }
    }
}
