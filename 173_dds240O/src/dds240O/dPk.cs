/*
 * Puts byte blocks tagged with a stream offset back into order. position is the next expected
 * offset. T refuses stale blocks and holds blocks beyond position in pending. A block at position
 * is released through x, joined to any held blocks it now reaches. h resets all three fields.
 */
namespace dds240O {
    internal sealed class dPk {
        private long position = 0;
        
        private dPW pending = new dPW();
        
        private byte[] ready = null;
        
        public dPk() {
        }
        
        public long R() {
            long current = this.position;
            return current;
        }
        
        public byte[] x() {
            byte[] result = ready;
            return result;
        }
        
        /// <summary>
        /// Returns -1 when the block ends at or before position, 1 when it is held, and 0 when
        /// bytes are released. ready is cleared first, so x is non-null only after a 0.
        /// </summary>
        public int T(long pos, byte[] buf) {
            ready = null;
            long start = pos;
            long length = buf.Length;
            if (((start + length) 
                        > this.position)) {
                // Cuts off the front overlap. With position 10, a 6-byte block at 7 drops 3 bytes
                // and is handled as 3 bytes at 10.
                if ((start < this.position)) {
                    int overlap = ((int)((this.position - start)));
                    length = length - overlap;
                    buf = IWz.E(buf, overlap, ((int)(length)));
                    start = this.position;
                }

                if ((start == this.position)) {
                    // A held segment that starts exactly at start + length touches the block and
                    // must be merged. So only a strictly later start lets the block pass alone.
                    if ((this.pending.P() || (((dPk.Segment)(this.pending.T().n)).Start 
                                > (start + length)))) {
                        this.position = this.position + length;
                        ready = buf;
                        return 0;
                    }

                    IId merged = new IId();
                    merged.i(buf);
                    long end = start + length;
                    dPd.eA node = this.pending.T();
                    // Stops at the first segment past end, so it relies on list order by Start.
                    // E.g. position 10 with 5 bytes held at 15: a 5-byte block at 10 appends them,
                    // and end becomes 20.
                    while ((node != null)) {
                        dPk.Segment segment = ((dPk.Segment)(node.n));
                        if ((end < segment.Start)) {
                            break;
                        }

                        if (((end >= segment.Start) 
                                    && (end < segment.End()))) {
                            int skip = ((int)((end - segment.Start)));
                            merged.h(segment.Data, skip, segment.Data.Length);
                            end = segment.End();
                        }

                        node = node.M;
                    }

                    if ((node != null)) {
                        this.pending.Q(node);
                    }
                    else {
                        this.pending.w();
                    }

                    this.position = end;
                    ready = merged.i();
                    return 0;
                }

                dPk.Segment held = new dPk.Segment(start, buf);
                this.pending.a(start, held);
                return 1;
            }

            return -1;
        }
        
        public void h() {
            this.position = 0;
            this.pending.w();
            ready = null;
        }
        private sealed class Segment {
            public long Start = 0;
            
            public byte[] Data = null;
            
            public Segment(long start, byte[] data) {
                this.Start = start;
                this.Data = data;
            }
            
            public long End() {
                long end = (this.Start + ((this.Data == null) 
                            ? 0
                            : this.Data.Length));
                return end;
            }
        }
    }
}
