/*
 * Builds and parses HTTP/2 PUSH_PROMISE frames (type 5). The payload is an optional pad length, a
 * 32-bit promised stream id and a header block, which Parse decodes with
 * HeadersFrame.DecodeHeaders against the owning stream's connection tables.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class PushPromiseFrame : Http2Frame
    {
        public AssertionList Headers()
        {
            AssertionList result = this.headers;
            return result;
        }

        /// <summary>
        /// Hides the base Payload with a member returning the END_HEADERS flag (4), which is why
        /// Parse calls base.Payload() to get the bytes.
        /// </summary>
        public new bool Payload()
        {
            bool result = (this.Flags() & 4) == 4;
            return result;
        }
        private int padLength = 0;
        private int promisedStreamId = 0;
        private byte[] headerBlock = null;
        private AssertionList headers = new AssertionList();
        private Http2Stream stream = null;

        public PushPromiseFrame(Http2Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Writes headerBlock as stored, without encoding Headers() again.
        /// </summary>
        public override byte[] Serialize()
        {
            FrameBuffer buffer = new FrameBuffer();
            if (this.padLength > 0)
            {
                buffer.PutInt8(this.padLength);
                SetFlags(this.Flags() | 8);
            }
            buffer.PutInt32(this.promisedStreamId);
            buffer.PutBytes(this.headerBlock);
            if (this.padLength > 0)
            {
                buffer.PutBytes(new byte[this.padLength]);
            }
            SetFrameType(5);
            SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Parse(byte[] frame)
        {
            base.Parse(frame);
            FrameBuffer buffer = new FrameBuffer(base.Payload());
            int length = PayloadLength();
            if ((this.Flags() & 8) == 8)
            {
                this.padLength = buffer.GetByte() & 255;
                // The pad-length byte and the padding are excluded from the id and the header
                // block. A 20-byte payload with pad 5 leaves 14: 4 id bytes and a 10-byte block.
                // Fewer than 4 bytes throws.
                length = length - 1 - this.padLength;
                if (length < 4)
                {
                    throw new As4Exception(1, "PROTOCOL_ERROR: Received PushPromiseFrame has padLength greater than dataLength");
                }
            }
            this.promisedStreamId = buffer.GetInt32();
            this.headerBlock = buffer.GetBytes(length - 4);
            // Decoding changes the connection's header table, so push promises must be parsed in
            // arrival order.
            this.headers = HeadersFrame.DecodeHeaders(this.headerBlock, 0, this.headerBlock.Length, this.stream);
        }
    }
}
