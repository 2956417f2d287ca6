/*
 * Forwards writes to a Vrb via b with a false flag; vF makes one zero-length b call flagged true,
 * then calls MW if requested.
 */
namespace ke230h
{
    internal sealed class Vfx : fxk
    {
        private readonly Vrb target;
        private readonly bool closeTarget;

        public Vfx(Vrb writer, bool closeWriter)
        {
            target = writer;
            closeTarget = closeWriter;
        }

        public override void dw(int value)
        {
            byte[] buffer = new byte[1];
            // The cast keeps only the low 8 bits, so 0x1FF writes 0xFF.
            buffer[0] = (byte)value;
            XJ(buffer, 0, 1);
        }

        public override void XJ(byte[] buffer, int offset, int count)
        {
            target.b(buffer, offset, count, false);
        }

        public override void vF()
        {
            try
            {
                target.b(ajP.U, 0, 0, true);
            }
            catch (System.Exception ex)
            {
                // Exceptions from the final call are rethrown wrapped in Vsy, after the finally
                // block has run MW.
                throw new Vsy(ex);
            }
            finally
            {
                if (closeTarget)
                {
                    target.MW();
                }
            }
        }
    }
}
