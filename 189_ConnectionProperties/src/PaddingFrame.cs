/*
 * PADDING is a run of zero bytes with type 0x00. A single object stands for the whole run and
 * records its size in PaddingLength.
 */
namespace ConnectionProperties
{
    internal sealed class PaddingFrame : Frame
    {
        public int PaddingLength = 1;

        public PaddingFrame() : base()
        {
            this.FrameType = 0x00;
        }

        public PaddingFrame(int length) : base()
        {
            this.PaddingLength = length;
            this.FrameType = 0x00;
        }

        public override bool IsAckEliciting()
        {
            bool rv = false;

            return rv;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            // Counts successive positions from Q() for which m returns 0, stopping at N(), then
            // passes the end position to u. PaddingLength is the number of zeros counted.
            int start = buffer.Q();

            int i = start;

            while (i < buffer.N() && buffer.m(i) == 0)
            {
                i++;
            }

            buffer.u(i);

            this.PaddingLength = i - start;
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // No separate type is written: the type is 0x00, so PaddingLength zero bytes make up
            // the entire frame.
            byte[] padding = new byte[this.PaddingLength];

            for (int i = 0; i < padding.Length; i++)
            {
                padding[i] = 0;
            }

            buffer.e(padding);
        }

        public override string ToString()
        {
            string result = "PADDING: (" + this.PaddingLength + ")";

            return result;
        }
    }
}
