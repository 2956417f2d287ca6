/*
 * Queues bytes as appended chunks, each with its own read position f, and hands them out in
 * arrival order; total counts the bytes not yet taken.
 */
using System;

namespace owo230N
{
    sealed class NeT
    {
        public int D()
        {
            return total;
        }

        public byte[] G(int count)
        {
            int remaining = count;
            buffer.y();

            NeJ.mF node = chunks.odt();
            // Takes from the front until count bytes are gathered or the chunks run out, and drops
            // each chunk once it is fully read; with chunks of 3 and 5 bytes, G(4) removes the
            // first chunk and leaves f at 1 in the second.
            while (node != null && remaining > 0)
            {
                mX chunk = (mX)node.d;
                int take = Math.Min(chunk.p.Length - chunk.f, remaining);
                buffer.J(chunk.p, chunk.f, chunk.f + take);
                chunk.f += take;
                remaining -= take;

                if (chunk.f == chunk.p.Length)
                {
                    NeJ.mF used = node;
                    node = node.q;
                    chunks.O(used);
                }
            }

            total -= buffer.e();

            if (buffer.S().Length == count && buffer.e() == count)
                return buffer.S();
            else
                return buffer.i();
        }

        public void D(byte[] data, int offset, int count)
        {
            mX chunk = new mX();
            chunk.p = new byte[count];

            JTS.u(data, offset, chunk.p, 0, count);
            chunks.K(chunk);
            total += count;
        }

        private NeJ chunks = new NeJ();
        private int total = 0;
        
        private JTI buffer = new JTI();

        internal sealed class mX
        {
            public byte[] p;
            public int f;
        }
    }
}
