/*
 * PATH_CHALLENGE frame (type 0x1a) with a fixed 8-byte payload and no length prefix. ReadFrom
 * always takes 8 bytes, while WriteTo writes Data as given, so Data must be 8 bytes to read back.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class PathChallengeFrame : Frame
    {
        // contains 8 bytes of arbitrary data.
        public byte[] Data = null;

        public PathChallengeFrame() : base()
        {
            this.FrameType = 0x1a;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.Data = buffer.TC(8);
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x1a);

            buffer.e(this.Data);
        }

        public override string ToString()
        {
            string result = "PATH_CHALLENGE: (Data: " + HexFormat.D(this.Data) + ")";

            return result;
        }
    }
}
