/*
 * Base class for HTTP/2 frames. It stores the fields of the 9-byte frame header and the raw
 * payload, writes them with Serialize and reads them with Parse. Subclasses build their payload,
 * set their type and call base.Serialize; when reading, they call base.Parse and then decode
 * Payload().
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal class Http2Frame
    {
        /// <summary>
        /// Set only by Parse; Serialize computes the length from the payload instead.
        /// </summary>
        public int PayloadLength()
        {
            int result = this.payloadLength;
            return result;
        }

        public int FrameType()
        {
            int result = this.frameType;
            return result;
        }

        public int Flags()
        {
            int result = this.flags;
            return result;
        }

        public int StreamId()
        {
            int result = this.streamId;
            return result;
        }

        public byte[] Payload()
        {
            byte[] result = this.payload;
            return result;
        }

        public void SetFrameType(int value)
        {
            this.frameType = value;
        }

        public void SetFlags(int value)
        {
            this.flags = value;
        }

        public void SetStreamId(int value)
        {
            this.streamId = value;
        }

        public void SetPayload(byte[] value)
        {
            this.payload = value;
        }

        public virtual byte[] Serialize()
        {
            FrameBuffer buffer = new FrameBuffer();
            // A length placeholder that is patched once the payload size is known. A 6-byte
            // payload gives 00 00 06, then the type, the flags and the 4-byte stream id: 9 header
            // bytes in all.
            buffer.PutInt24(0);
            buffer.PutByte((byte)this.frameType);
            buffer.PutByte((byte)this.flags);
            buffer.PutInt32(this.streamId);
            if (this.payload != null)
            {
                buffer.PutBytes(this.payload);
            }
            // A null payload is written as length 0 with no payload bytes.
            buffer.SetInt24At(0, this.payload == null ? 0 : this.payload.Length);
            byte[] result = buffer.ToArray();
            return result;
        }

        public virtual void Parse(byte[] frame)
        {
            FrameBuffer buffer = new FrameBuffer(frame);
            this.payloadLength = buffer.GetInt24();
            this.frameType = buffer.GetByte() & 255;
            this.flags = buffer.GetByte() & 255;
            this.streamId = buffer.GetInt32();
            // The 24-bit length decides how many payload bytes are taken, so frame must contain
            // the complete frame.
            this.payload = buffer.GetBytes(this.payloadLength);
        }
        private int payloadLength = 0;
        private int frameType = 0;
        private int flags = 0;
        private int streamId = 0;
        private byte[] payload = null;
    }
}
