/*
 * Fixed-capacity byte array with a write cursor. Write appends at the current position, advances
 * it and refuses anything past capacity. Reset rewinds the cursor to zero and hands the buffer
 * back to its pool, if it has one.
 */
using System;

namespace DataProviders
{
    internal class ByteBuffer
    {
        private byte[] buffer;

        private int position;

        private BufferPool pool;

        public ByteBuffer(int a, BufferPool b)
        {
            this.buffer = new byte[a];
            this.position = 0;
            this.pool = b;
        }

        public byte[] GetData()
        {
            byte[] a = this.buffer;
            return a;
        }

        public int GetPosition()
        {
            int a = this.position;
            return a;
        }

        public int GetCapacity()
        {
            int a = this.buffer.Length;
            return a;
        }

        public void SetPosition(int a)
        {
            this.position = a;
        }

        public void Reset()
        {
            this.position = 0;
            // A buffer created with a null pool is only rewound.
            bool a = this.pool == null;
            if (!a)
            {
                this.pool.j(this);
            }
        }

        public void Write(byte[] a, int b, int c)
        {
            // Example: with capacity 10 and position 6, writing 5 bytes needs 11 and throws, while
            // writing 4 bytes fits and leaves position at 10.
            bool fits = this.GetPosition() + c <= this.GetCapacity();
            if (!fits)
            {
                throw new System.Exception("Buffer size is not enough.");
            }
            ArrayCopier.O(a, b, this.buffer, this.position, c);
            this.position = this.position + c;
        }
    }
}
