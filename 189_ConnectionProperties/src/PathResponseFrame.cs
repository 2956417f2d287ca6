/*
 * PATH_RESPONSE frame (type 0x1b) with the same layout as PATH_CHALLENGE. Exactly 8 bytes are
 * taken on read, and Data is written unchanged without a length prefix, so it must hold 8 bytes
 * for the frame to read back.
 */
using System;
using System.Linq;

namespace ConnectionProperties
{
    internal sealed class PathResponseFrame : Frame
    {
        // contains 8 bytes of arbitrary data that are copied from a PATH_CHALLENGE frame.
        public byte[] Data = null;

        public PathResponseFrame() : base()
        {
            this.FrameType = 0x1b;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.Data = buffer.TC(8);
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x1b);

            buffer.e(this.Data);
        }

        public override string ToString()
        {
            string result = "PATH_RESPONSE: (Data: " + HexFormat.D(this.Data) + ")";

            return result;
        }
    }
}
