/*
 * HANDSHAKE_DONE has no fields: WriteTo emits only type 0x1e, and the inherited ReadFrom consumes
 * nothing after the type.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class HandshakeDoneFrame : Frame
    {
        // A HANDSHAKE_DONE frame can only be sent by the server.
        // confirming the completion of the handshake.
        public HandshakeDoneFrame() : base()
        {
            this.FrameType = 0x1e;
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x1e);
        }

        public override string ToString()
        {
            string result = "HANDSHAKE_DONE: ";

            return result;
        }
    }
}
