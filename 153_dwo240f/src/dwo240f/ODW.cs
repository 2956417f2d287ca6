/*
 * Forwards byte writes to an ONA target: single bytes and array slices go to its e method with a
 * false flag, and belmeVan sends one last zero-count call flagged true before optionally closing
 * the target.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using dwo240f;

namespace dwo240f
{
    internal sealed class ODW : WAI
    {
        private ONA target;

        private bool closeTarget = false;

        public ODW(ONA output, bool closeOutput)
        {
            target = output;
            closeTarget = closeOutput;
        }

        public override void hf(int value)
        {
            ODW writer = this;
            byte[] buffer = new byte[1];
            // The cast keeps only the low eight bits, so a value of 0x1FF is written as 0xFF.
            buffer[0] = (byte)value;
            writer.OD(buffer, 0, 1);
        }

        public override void OD(byte[] buffer, int offset, int count)
        {
            target.e(buffer, offset, count, false);
        }

        public override void belmeVan()
        {
            try
            {
                try
                {
                    // Any failure here is rethrown wrapped in WXX, and the finally block still
                    // runs, so when closeOutput was true the target is closed even if this final
                    // call throws.
                    target.e(VPD.u, 0, 0, true);
                }
                catch (Exception ex)
                {
                    throw new WXX(ex);
                }
            }
            finally
            {
                bool keepOpen = !closeTarget;
                if (!keepOpen)
                {
                    target.LH();
                }
            }
        }
    }
}
