/*
 * RESET_STREAM frame (type 0x04) with three varints in fixed order: StreamId, AppErrorCode,
 * FinalSize. ReadFrom reads them in the order WriteTo writes them; changing either side misaligns
 * every later frame in the buffer. Each value must lie in 0..2^62 - 1, or WriteVarInt throws.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ResetStreamFrame : Frame
    {
        // identifies the stream ID of the stream being terminated
        public long StreamId = 0;

        // indicates the application protocol error code, which is a 62-bit unsigned integer.
        public long AppErrorCode = 0;

        // indicates the final size of the stream by indicating the byte offset after the last byte that was transmitted
        public long FinalSize = 0;

        public ResetStreamFrame() : base()
        {
            this.FrameType = 0x04;
        }

        /// <summary>
        /// The argument order matches the wire order.
        /// </summary>
        public ResetStreamFrame(long streamId, long appErrorCode, long finalSize) : base()
        {
            this.FrameType = 0x04;
            this.StreamId = streamId;
            this.AppErrorCode = appErrorCode;
            this.FinalSize = finalSize;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.StreamId = buffer.ReadVarInt();
            this.AppErrorCode = buffer.ReadVarInt();
            this.FinalSize = buffer.ReadVarInt();
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x04);

            buffer.WriteVarInt(this.StreamId);
            buffer.WriteVarInt(this.AppErrorCode);
            buffer.WriteVarInt(this.FinalSize);
        }

        public override string ToString()
        {
            string result = "RESET_STREAM: (StreamId: " + this.StreamId + ", AppErrorCode: " + this.AppErrorCode + ", FinalSize: " + this.FinalSize + ")";

            return result;
        }
    }
}
