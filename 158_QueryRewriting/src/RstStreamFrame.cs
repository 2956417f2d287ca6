/*
 * Builds and parses HTTP/2 RST_STREAM frames (type 3), whose payload is one 32-bit error code.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class RstStreamFrame : Http2Frame
    {
        /// <summary>
        /// Hides the base setter so that it stores the error code; Serialize calls
        /// base.SetFrameType(3) so the frame type is still set.
        /// </summary>
        public new void SetFrameType(int value)
        {
            this.errorCode = value;
        }

        /// <summary>
        /// Through a RstStreamFrame reference this returns the error code.
        /// </summary>
        public new int PayloadLength()
        {
            int result = this.errorCode;
            return result;
        }

        public override byte[] Serialize()
        {
            FrameBuffer buffer = new FrameBuffer();
            buffer.PutInt32(this.errorCode);
            base.SetFrameType(3);
            SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Parse(byte[] frame)
        {
            base.Parse(frame);
            FrameBuffer buffer = new FrameBuffer(Payload());
            this.errorCode = buffer.GetInt32();
        }
        private int errorCode = 0;
    }
}
