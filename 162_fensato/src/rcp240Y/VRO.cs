/*
 * Adapts a Vys writer to Fta. Writes pass to F with false, and DxQ ends with an empty F call
 * flagged true, then closes the writer if the constructor asked for it.
 */
#nullable disable

using System;

#pragma warning disable 108

namespace rcp240Y
{
    sealed class VRO : Fta
    {
        private Vys writer;
        private bool closeWriter = false;
        public VRO(Vys target, bool closeTarget) { writer = target; closeWriter = closeTarget; }
        /// <summary>
        /// Keeps only the low eight bits (300 becomes 44) and sends them as a one-byte buffer.
        /// </summary>
        public override void ss(int value)
        {
            VRO vro = this;
            byte[] buffer = new byte[1];
            buffer[0] = (byte)value;
            vro.BB(buffer, 0, 1);
        }
        public override void BB(byte[] buffer, int offset, int count) { writer.F(buffer, offset, count, false); }
        public override void DxQ()
        {
            try
            {
                // Failures come back wrapped in Vaw, and the finally block still runs KW when
                // closeWriter is set.
                try { writer.F(Flw.M, 0, 0, true); }
                catch (Exception ex) { throw new Vaw(ex); }
            }
            finally
            {
                if (closeWriter)
                {
                    writer.KW();
                }
            }
        }
    }
}
