/*
 * Adapts writes to a gNs target: each write forwards to target.m with its last argument false, and
 * uY makes a final zero-count call flagged true, then closes the target if asked.
 */
namespace ue230D
{
    sealed class gWf
        : IJL
    {
        gNs target;
        bool closeTarget = false;

        public gWf(gNs target, bool closeTarget)
        {
            this.target = target;
            this.closeTarget = closeTarget;
        }

        public override void XW(System.Int32 value)
        {
            // Only the low byte of value is written; the cast drops higher bits.
            dH(new System.Byte[] { (System.Byte)value }, 0, 1);
        }

        public override void dH(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
        {
            this.target.m(buffer, offset, count, false);
        }

        public override void uY()
        {
            try
            {
                try
                {
                    target.m(ycv.drd, 0, 0, true);
                }
                catch (System.Exception ex)
                {
                    throw new gMz(ex);
                }
            }
            finally
            {
                // Runs even when the final call throws, so closing still happens.
                if (closeTarget)
                    target.mX();
            }
        }
    }
}
