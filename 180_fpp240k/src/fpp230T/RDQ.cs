/*
 * Forwards written bytes to a coA sender through N with false; Ybp sends a zero-length N call with
 * true and, if requested, calls uO.
 */
using System;

namespace fpp230T
{
    internal sealed class RDQ : XQc
    {
        private coA requestSender;

        private bool requestClose = false;

        public RDQ(coA sender, bool close) : base()
        {
            this.requestSender = sender;
            this.requestClose = close;
        }

        /// <summary>
        /// Wraps the byte in a one-element array so single-byte writes reuse uW; the cast keeps
        /// only the low 8 bits.
        /// </summary>
        public override void fz(int b)
        {
            this.uW(new byte[]
            {
                (byte)b
            }, 0, 1);
        }

        public override void uW(byte[] b, int off, int len)
        {
            this.requestSender.N(b, off, len, false);
        }

        public override void Ybp()
        {
            try
            {
                this.requestSender.N(Xem.epd, 0, 0, true);
            }
            catch (Exception exception)
            {
                throw new RFT(exception);
            }
            finally
            {
                // Sits in finally, so uO runs even when N throws.
                if (this.requestClose)
                {
                    this.requestSender.uO();
                }
            }
        }
    }
}
