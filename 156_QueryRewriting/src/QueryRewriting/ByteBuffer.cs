/*
 * Keeps a growable byte array whose logical length is tracked apart from its allocated size.
 * Append methods go through EnsureCapacity, assign methods write from index 0 and set length to
 * the new count, and readers return new arrays cut to the requested range. Mutators return this so
 * calls can be chained, and Reset lets one instance be reused.
 */
using System;
namespace QueryRewriting
{
    internal sealed class ByteBuffer
    {
        private byte[] data;
        /// <summary>
        /// Only the first length bytes of data are content; the rest is spare capacity.
        /// </summary>
        private int length;
        /// <summary>
        /// Size that Reset goes back to once the array has grown.
        /// </summary>
        private int initialCapacity;
        internal ByteBuffer() : this(256)
        {
        }
        private string encodingName = EncodingHelper.N().WebName;
        private bool collectOnGrow = false;
        internal ByteBuffer(int capacity)
        {
            this.data = new byte[capacity];
            initialCapacity = capacity;
        }

        /// <summary>
        /// An array still at the initial size is kept, so old bytes remain past length but count as
        /// empty; a grown array is dropped.
        /// </summary>
        internal void Reset()
        {
            length = 0;
            if (this.data.Length != initialCapacity)
            {
                this.data = new byte[initialCapacity];
            }
        }

        /// <summary>
        /// The array is reused only when it is strictly longer than count; otherwise it is replaced
        /// by what ArrayHelper.N returns. Either way length becomes count, so earlier content past
        /// count is discarded.
        /// </summary>
        internal ByteBuffer AssignRange(byte[] source, int offset, int count)
        {
            if (this.data.Length > count)
            {
                ArrayCopier.Y(source, offset, this.data, 0, count);
            }
            else
            {
                this.data = ArrayHelper.N(source, offset, count);
            }
            length = count;
            return this;
        }

        internal ByteBuffer AssignPrefix(byte[] source, int count)
        {
            return this.AssignRange(source, 0, count);
        }

        internal ByteBuffer AssignAll(byte[] source)
        {
            return AssignPrefix(source, source.Length);
        }

        internal ByteBuffer AppendAll(byte[] source)
        {
            return this.AppendRange(source, 0, source.Length);
        }

        /// <summary>
        /// end is exclusive: AppendRange(src, 2, 5) appends 3 bytes at the current length. A null
        /// source is ignored.
        /// </summary>
        internal ByteBuffer AppendRange(byte[] source, int start, int end)
        {
            if (source != null)
            {
                int count = end - start;
                EnsureCapacity(count);
                ArrayCopier.Y(source, start, this.data, length, count);
                length += count;
            }
            return this;
        }

        internal ByteBuffer AppendInt32(int value)
        {
            return this.AppendAll(EncodingHelper.U(value));
        }

        internal ByteBuffer AppendByte(byte value)
        {
            EnsureCapacity(1);
            this.data[length++] = value;
            return this;
        }

        /// <summary>
        /// Example: length 250 and extra 10 give required 260 and a new array of 260 + 65 = 325
        /// bytes. Nothing changes if the array already holds required bytes.
        /// </summary>
        private void EnsureCapacity(int extra)
        {
            int required = length + extra;
            if (this.data.Length < required)
            {
                byte[] grown = new byte[required + required / 4];
                ArrayCopier.Y(this.data, 0, grown, 0, length);
                this.data = grown;
                if (collectOnGrow)
                {
                    System.GC.Collect();
                }
            }
        }

        /// <summary>
        /// Reads the array directly, so only indexes below Length() hold current content.
        /// </summary>
        internal byte GetByte(int index)
        {
            return this.data[index];
        }

        internal byte[] ToArray()
        {
            byte[] result = new byte[length];
            ArrayCopier.Y(this.data, 0, result, 0, length);
            return result;
        }

        /// <summary>
        /// end is exclusive; the result has end - start bytes.
        /// </summary>
        internal byte[] Slice(int start, int end)
        {
            byte[] result = new byte[end - start];
            ArrayCopier.Y(this.data, start, result, 0, end - start);
            return result;
        }

        internal byte[] SliceFrom(int start)
        {
            return this.Slice(start, length);
        }

        internal int Length()
        {
            return length;
        }
    }
}
