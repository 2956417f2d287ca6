/*
 * RETIRE_CONNECTION_ID frame (type 0x19) carrying one varint, which is stored in PacketNumber and
 * printed as PkNum. ReadFrom reads it after the type, and WriteTo writes the type followed by the
 * value.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class RetireConnectionIdFrame : Frame
    {
        // contains the Sequence Number of the Connection ID that is to be retired.
        public long PacketNumber = 0;

        public RetireConnectionIdFrame() : base()
        {
            this.FrameType = 0x19;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.PacketNumber = buffer.ReadVarInt();
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x19);

            buffer.WriteVarInt(this.PacketNumber);
        }

        public override string ToString()
        {
            string result = "RETIRE_CONN_ID: (PkNum: " + this.PacketNumber + ")";

            return result;
        }
    }
}
