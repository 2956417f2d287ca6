/*
 * Models an HTTP/2 DATA frame (type 0) on top of Http2Frame. Serialize builds the payload from the
 * data and any padding and lets the base add the 9-byte header; Parse strips padding from a
 * received payload. Several members use new to hide base accessors with different meanings, so
 * which one runs depends on whether the reference is typed as DataFrame or as Http2Frame.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class DataFrame : Http2Frame
    {
        /// <summary>
        /// Copies count bytes, so later changes to the caller's array do not alter the frame; a
        /// count of 0 gives an empty array.
        /// </summary>
        public void SetData(byte[] data, int offset, int count)
        {
            this.data = new byte[count];
            if (count > 0)
            {
                ArrayCopier.Copy(data, offset, this.data, 0, count);
            }
        }

        /// <summary>
        /// Through a DataFrame reference this returns the pad length read by Parse, and 0
        /// otherwise.
        /// </summary>
        public new int PayloadLength()
        {
            int result = this.padLength;
            return result;
        }

        public new byte[] FrameType()
        {
            byte[] result = this.data;
            return result;
        }

        /// <summary>
        /// Through a DataFrame reference this returns true when the END_STREAM flag (1) is set.
        /// </summary>
        public new bool Flags()
        {
            bool result = (base.Flags() & 1) == 1;
            return result;
        }

        /// <summary>
        /// Through a DataFrame reference this sets the END_STREAM flag (1) and keeps the other
        /// flags.
        /// </summary>
        public new void StreamId()
        {
            SetFlags(base.Flags() | 1);
        }

        public override byte[] Serialize()
        {
            FrameBuffer buffer = new FrameBuffer();
            // The pad length is set only by Parse, so a freshly built frame sends no padding and
            // no PADDED flag (8).
            if (this.padLength > 0)
            {
                buffer.PutByte((byte)this.padLength);
                SetFlags(base.Flags() | 8);
            }
            buffer.PutBytes(this.data);
            if (this.padLength > 0)
            {
                buffer.PutBytes(new byte[this.padLength]);
            }
            SetFrameType(0);
            SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Parse(byte[] frame)
        {
            base.Parse(frame);
            FrameBuffer buffer = new FrameBuffer(Payload());
            int length = base.PayloadLength();
            if ((base.Flags() & 8) == 8)
            {
                this.padLength = buffer.GetByte() & 255;
                // The data length excludes the pad-length byte and the padding: a 10-byte payload
                // with pad 3 leaves 6 data bytes.
                length = length - 1 - this.padLength;
                // PayloadLength() here is the hiding version, so this compares the pad length with
                // the whole payload; for example, pad 10 in a 10-byte payload throws.
                if (PayloadLength() >= base.PayloadLength())
                {
                    throw new As4Exception(1, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + PayloadLength() + " more than dataLen " + length + ".");
                }
            }
            this.data = buffer.GetBytes(length);
        }
        private int padLength = 0;
        private byte[] data = null;
    }
}
