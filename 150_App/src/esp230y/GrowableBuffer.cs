/*
 * Collects bytes appended by Write into one array that grows as needed, and hands out exact-length
 * copies with ToArray; only the first Count() bytes of the backing array hold data.
 */
namespace esp230y
{
    using System;
    using System.Linq;

    internal sealed class GrowableBuffer
    {
        protected byte[] buffer;
        private int size;
        protected int GetSize() => size;

        private void SetSize(int value)
        {
            size = value;
        }

        public GrowableBuffer() : this(32)
        {
        }

        public GrowableBuffer(int capacity)
        {
            if (capacity > 0)
            {
                buffer = new byte[capacity];
            }
            else
            {
                throw new System.ArgumentException();
            }
        }

        public void Write(byte[] data, int offset, int count)
        {
            int newSize;
            byte[] grown;
            // Rejects negative or out-of-range slices; with both values non-negative, offset +
            // count < 0 can only mean the int sum overflowed. A null data array fails on
            // data.Length.
            if (offset < 0 || offset > data.Length || count < 0 || offset + count > data.Length || offset + count < 0)
            {
                throw new System.IndexOutOfRangeException();
            }

            if (count == 0)
            {
                return;
            }

            newSize = this.GetSize() + count;
            if (newSize > this.buffer.Length)
            {
                // Grows to double the current length or to exactly the needed size, whichever is
                // larger: at length 32 with 30 bytes stored, writing 5 gives 64, while writing 100
                // gives 130.
                grown = new byte[System.Math.Max(this.buffer.Length << 1, newSize)];
                System.Array.Copy(this.buffer, 0, grown, 0, this.GetSize());
                this.buffer = grown;
            }

            System.Array.Copy(data, offset, this.buffer, this.GetSize(), count);
            this.SetSize(newSize);
        }

        public void Reset()
        {
            // Keeps the backing array and its capacity; old bytes stay until later writes
            // overwrite them.
            this.SetSize(0);
        }

        public byte[] ToArray()
        {
            byte[] copy = new byte[this.GetSize()];
            System.Array.Copy(this.buffer, 0, copy, 0, this.GetSize());
            return copy;
        }

        public int Count()
        {
            return this.GetSize();
        }
    }
}
