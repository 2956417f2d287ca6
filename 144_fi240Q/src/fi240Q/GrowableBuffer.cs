namespace fi240Q {
    using System;

    /// <summary>
    /// A growable byte buffer that writes at the end.
    /// </summary>
    internal sealed class GrowableBuffer {
        protected byte[] buffer;
        private int position;

        /// <summary> Return the writing position </summary>
        /// <returns></returns>
        protected int GetPosition() {
            return this.position;
        }

        /// <summary> Set the writing position </summary>
        /// <param name="value"></param>
        private void SetPosition(int value) {
            this.position = value;
        }

        /// <summary> Constructor for the Buffer object </summary>
        public GrowableBuffer() : this(32) {
        }

        /// <summary> Constructor for the Buffer object </summary>
        /// <param name="capacity"></param>
        public GrowableBuffer(int capacity) {
            bool invalid = capacity <= 0;
            if (!invalid) {
                this.buffer = new byte[capacity];
            } else {
                throw new ArgumentException();
            }
        }

        /// <summary> Write the data to the buffer </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void e(byte[] data, int offset, int count) {
            // offset + count < 0 catches int overflow when a large offset and count are added.
            bool invalid = offset < 0 || offset > data.Length || count < 0 || offset + count > data.Length || offset + count < 0;
            if (!invalid) {
                bool empty = count == 0;
                if (!empty) {
                    int newPosition = this.GetPosition() + count;
                    bool fits = newPosition <= this.buffer.Length;
                    if (!fits) {
                        // Grows to double the current capacity, or to the exact size needed when
                        // that is larger.
                        byte[] grown = new byte[System.Math.Max(this.buffer.Length << 1, newPosition)];
                        Array.Copy(this.buffer, 0, grown, 0, this.GetPosition());
                        this.buffer = grown;
                    }

                    Array.Copy(data, offset, this.buffer, this.GetPosition(), count);
                    this.SetPosition(newPosition);
                }
            } else {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary> Clear the buffer </summary>
        public void j() {
            // Only resets the write position; the capacity and old bytes are kept and overwritten
            // later.
            this.SetPosition(0);
        }

        /// <summary> Return a copy of the buffer </summary>
        /// <returns></returns>
        public byte[] v() {
            byte[] copy = new byte[this.GetPosition()];
            Array.Copy(this.buffer, 0, copy, 0, this.GetPosition());
            return copy;
        }

        /// <summary> Return the size of the buffer </summary>
        /// <returns></returns>
        public int s() {
            return this.GetPosition();
        }
    }
}
