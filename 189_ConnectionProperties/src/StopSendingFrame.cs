using System;

namespace ConnectionProperties
{
    /// <summary>
    /// STOP_SENDING frame (type 0x05) with two varints, StreamId then AppErrorCode, read and
    /// written in that order after the type.
    /// </summary>
    internal sealed class StopSendingFrame : Frame
    {
        // identifies the stream ID of the stream being terminated.
        public long StreamId = 0;

        // carries an application-supplied error code
        public long AppErrorCode = 0;

        public StopSendingFrame() : base()
        {
            this.FrameType = 0x05;
        }

        /// <summary>
        /// The argument order matches the wire order.
        /// </summary>
        public StopSendingFrame(long streamId, long appErrorCode) : base()
        {
            this.FrameType = 0x05;
            this.StreamId = streamId;
            this.AppErrorCode = appErrorCode;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.StreamId = buffer.ReadVarInt();
            this.AppErrorCode = buffer.ReadVarInt();
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x05);

            // Both values must lie in 0..2^62 - 1, or WriteVarInt throws.
            buffer.WriteVarInt(this.StreamId);
            buffer.WriteVarInt(this.AppErrorCode);
        }

        public override string ToString()
        {
            string result = "STOP_SENDING: (StreamId: " + this.StreamId + ", AppErrorCode: " + this.AppErrorCode + ")";

            return result;
        }
    }
}
