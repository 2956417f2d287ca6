/*
 * Collects the bytes a compression stream produces in a 131072-byte buffer and passes them to the
 * owning CompressedDataPacket's WriteChunked, which frames them as packet body. Bytes are passed
 * on when the buffer is full, on Flush and on Finish.
 */
#region Using

using System;

#endregion

namespace QueryRewriting
{
    /// <summary>
    /// A stream that hands compressed data on to its OpenPGP compression packet.
    /// </summary>
    internal sealed class CompressedDataOutput : CmsContent
    {
        private CompressedDataPacket owner = null;
        protected internal byte[] buffer = new byte[131072];
        protected internal int count;

        internal CompressedDataOutput(CompressedDataPacket packet)
        {
            owner = packet;
        }

        public override void WriteByte(int value)
        {
            if (count >= buffer.Length)
            {
                FlushToOwner();
            }

            buffer[count++] = (byte) (value & 0xFF);
        }

        public override void WriteBytes(byte[] value)
        {
            Write(value, 0, value.Length);
        }

        public override void Write(byte[] value, int offset, int length)
        {
            if (value == null)
                throw new System.NullReferenceException();

            if ((offset < 0) || (offset > value.Length) || (length < 0) || ((offset + length) > value.Length) || ((offset + length) < 0))
                throw new System.Exception();

            if (length == 0)
                return;

            for (int i = 0; i < length; ++i)
            {
                WriteByte(value[offset + i]);
            }
        }

        public override void WriteString(string value)
        {
            WriteBytes(StringHelper2.ToBytes(value));
        }

        /// <summary>
        /// Only the low 8 bits are kept, so WriteInt64(0x1234) writes the single byte 0x34.
        /// WriteChar works the same way.
        /// </summary>
        public override void WriteInt64(long value)
        {
            WriteByte((int) value);
        }

        public override void WriteChar(char value)
        {
            WriteByte((int) value);
        }

        public override void Flush()
        {
            FlushToOwner();
        }

        /// <summary>
        /// This object is the raw sink beneath the compressor, so Finish only pushes out what is
        /// buffered.
        /// </summary>
        public override void Finish()
        {
            FlushToOwner();
        }

        /// <summary>
        /// Resets count afterwards so the same bytes are never passed on twice.
        /// </summary>
        protected internal void FlushToOwner()
        {
            if (owner == null)
                throw new PgpException(106, PgpHelpers.GetErrorText(106));

            owner.WriteChunked(buffer, count);
            count = 0;
        }
    }
}
