/*
 * Builds and parses HTTP/2 PRIORITY frames (type 2), whose 5-byte payload is a 32-bit stream
 * dependency followed by a one-byte weight.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class PriorityFrame : Http2Frame
    {
        public override byte[] Serialize()
        {
            FrameBuffer buffer = new FrameBuffer();
            buffer.PutInt32(this.streamDependency);
            buffer.PutByte((byte)this.weight);
            SetFrameType(2);
            SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Parse(byte[] frame)
        {
            base.Parse(frame);
            FrameBuffer buffer = new FrameBuffer(Payload());
            // The dependency is kept as the whole 32-bit value read, and the weight as a number
            // from 0 to 255.
            this.streamDependency = buffer.GetInt32();
            this.weight = buffer.GetByte() & 255;
        }
        private int streamDependency = 0;
        private int weight = 0;
    }
}
