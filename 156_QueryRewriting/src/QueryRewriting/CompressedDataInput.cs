/*
 * Feeds the compressed body of a CompressedDataPacket to its decompression stream. FillBuffer
 * refills a 131072-byte buffer from the packet's ReadInner, which keeps within the packet's body
 * lengths, and ReadByte and Read hand those bytes out.
 */
#region Using

using System.IO;

#endregion

namespace QueryRewriting
{
    internal sealed class CompressedDataInput : CmsContent
    {
        private CompressedDataPacket owner = null;
        protected internal byte[] buffer = new byte[131072];
        protected internal int position;
        protected internal int length;

        internal CompressedDataInput(CompressedDataPacket packet)
        {
            owner = packet;
        }

        /// <summary>
        /// Gives -1 once a refill brings nothing, which is how the end of the body reaches the
        /// decompressor.
        /// </summary>
        public override int ReadByte()
        {
            int result = -1;

            if (position >= length)
            {
                FillBuffer();

                if (length == 0)
                    return result;
            }

            result = buffer[position++] & 0xFF;

            return result;
        }

        public override int ReadBytes(byte[] target)
        {
            int result = Read(target, 0, target.Length);

            return result;
        }

        /// <summary>
        /// Returns -1 only when not even the first byte is available. Otherwise it returns the
        /// count read, which is short when the body ends or an IOException stops the loop.
        /// </summary>
        public override int Read(byte[] target, int offset, int count)
        {
            if (target == null)
                throw new System.NullReferenceException();

            if ((offset < 0) || (count < 0) || (count > (target.Length - offset)))
                throw new System.Exception();

            if (count == 0)
                return 0;

            int value = this.ReadByte();
            if (value == -1)
                return -1;

            target[offset] = (byte) value;

            int read = 1;
            try
            {
                for (; read < count; ++read)
                {
                    value = this.ReadByte();
                    if (value == -1)
                        break;

                    target[offset + read] = (byte) value;
                }
            }
            catch (IOException)
            {
                // Ignore
            }

            return read;
        }

        protected internal void FillBuffer()
        {
            if (owner == null)
                throw new PgpException(105, PgpHelpers.GetErrorText(105));

            position = 0;
            length = 0;

            // ReadInner returns -1 at the end of the body, and length then stays 0.
            int count = owner.ReadInner(buffer, 131072);
            if (count > 0)
            {
                length = count;
            }
        }
    }
}
