/*
 * Collects downloaded chunks that can arrive in any index order and releases them strictly in
 * index order. A inserts into a linked list kept sorted by index, h hands out the head only when
 * its index is the next one expected, X reports done, which the A call flagged last sets, and Sf
 * records a failure that h then throws on every call. List changes happen under sync.
 */
namespace esp230y
{
    using System;

    internal sealed class LGN : LU
    {
        private object sync = new object();
        private WG settings;
        private System.Exception failure;
        private LGN.MV head = null;
        /// <summary>
        /// Index the next h call must return; it starts at 0, so the first chunk expected has index
        /// 0.
        /// </summary>
        private int nextIndex = 0;
        private bool done;
        /// <summary>
        /// List node: a is the chunk index, i its bytes, and L the next node in ascending index
        /// order.
        /// </summary>
        internal sealed class MV
        {
            public readonly int a;
            public readonly byte[] i;
            public LGN.MV L = null;

            public MV(int index, byte[] data)
            {
                this.a = index;
                this.i = data;
            }
        }

        public LGN(WG settings)
        {
            this.settings = settings;
        }

        public byte[] h()
        {
            if (this.failure != null)
            {
                throw this.failure;
            }

            lock (this.sync)
            {
                LGN.MV first = this.head;
                // A chunk further along is held back: with chunks 1 and 2 stored and nextIndex 0,
                // h returns null until chunk 0 arrives.
                if (first != null && first.a == this.nextIndex)
                {
                    this.head = first.L;
                    first.L = null;
                    this.nextIndex++;
                    byte[] data = first.i;
                    return data;
                }
            }

            return null;
        }

        public bool X()
        {
            bool result = this.done;
            return result;
        }

        public void u()
        {
        }

        public void A(int index, byte[] data, bool last)
        {
            if (this.settings.IA() != null)
            {
                this.settings.IA().f(2, EY.n.W("ArrowLink"), "Arrow data is downloaded, index: " + index);
            }

            // done is set only by the last call, and only after its chunk has been inserted,
            // so a reader cannot see done before that final chunk is present.
            LGN.MV chunk = new LGN.MV(index, data);
            lock (this.sync)
            {
                if (this.head == null)
                {
                    this.head = chunk;
                    if (last) { this.done = true; }
                    return;
                }

                LGN.MV previous = null;
                LGN.MV current = this.head;
                while (current != null)
                {
                    // Inserts before the first node with a larger index; a duplicate index goes
                    // after the existing equal one.
                    if (current.a > chunk.a)
                    {
                        if (previous == null)
                        {
                            this.head = chunk;
                        }
                        else
                        {
                            previous.L = chunk;
                        }

                        chunk.L = current;
                        if (last) { this.done = true; }
                        return;
                    }

                    previous = current;
                    current = current.L;
                }

                // No larger index was found, so the chunk becomes the tail; previous is set
                // because head was not null.
                previous.L = chunk;
                if (last) { this.done = true; }
            }
        }

        public void Sf(int index, System.Exception error)
        {
            if (this.settings.IA() != null)
            {
                this.settings.IA().f(1, EY.n.W("ArrowLink"), "The download job of Arrow data is failed, index: " + index);
            }

            this.failure = error;
        }
    }
}
