/*
 * Keeps copied byte ranges as a queue of chunks. Y adds a chunk and raises the available count. a
 * removes up to count bytes from the front and drops each chunk once it is fully read. P reports
 * the bytes left.
 */
namespace dds240O {
    using System;
    
    
    internal sealed class dPI {
        private dPd chunks = new dPd();
        
        private int available = 0;
        
        private IId buffer = new IId();
        
        public dPI() {
        }
        
        public int P() {
            int count = available;
            return count;
        }
        
        /// <summary>
        /// Collects from the front chunk on until count bytes are taken or no chunks remain, so
        /// fewer bytes come back when count exceeds P. E.g. with chunks of 3 and 5 bytes, a(4)
        /// takes 3 and removes the first chunk, then takes 1 from the second, whose Offset becomes
        /// 1; available goes from 8 to 4.
        /// </summary>
        public byte[] a(int count) {
            int remaining = count;
            buffer.Q();
            dPd.eA node = this.chunks.C();
            while (((remaining > 0) 
                        && (node != null))) {
                dPI.Chunk chunk = ((dPI.Chunk)(node.n));
                int take = System.Math.Min(((chunk.Data.Length - chunk.Offset)), remaining);
                buffer.h(chunk.Data, chunk.Offset, (chunk.Offset + take));
                chunk.Offset = chunk.Offset + take;
                remaining = remaining - take;
                if ((chunk.Offset == chunk.Data.Length)) {
                    dPd.eA consumed = node;
                    node = node.M;
                    this.chunks.zK(consumed);
                }
                else {
                    // This is reached only while the chunk still has bytes, which means take
                    // equalled remaining and the request is met.
                    break;
                }
            }

            available = available - buffer.Y();
            byte[] result;
            if ((buffer.k().Length == count)) {
                result = buffer.i();
            }
            else {
                result = buffer.i();
            }

            return result;
        }
        
        public void Y(byte[] buf, int off, int len) {
            dPI.Chunk chunk = new dPI.Chunk();
            chunk.Data = new byte[len];
            IIX.F(buf, off, chunk.Data, 0, len);
            this.chunks.zM(chunk);
            available = available + len;
        }
        internal sealed class Chunk {
            public byte[] Data;
            public int Offset;
        }
    }
}
