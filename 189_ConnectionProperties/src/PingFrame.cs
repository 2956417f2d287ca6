/*
 * PING frame: only type 0x01 is written, the inherited ReadFrom reads nothing after it, and
 * IsAckEliciting keeps its default of true.
 */
namespace ConnectionProperties
{
    internal sealed class PingFrame : Frame
    {
        public PingFrame() : base()
        {
            this.FrameType = 0x01;
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            buffer.j(0x01);
        }

        public override string ToString()
        {
            string result = "PING:";

            return result;
        }
    }
}
