/*
 * Forwards stream writes to a Poy target's C method with a false flag; Dispose sends an empty call
 * flagged true, then optionally closes the target.
 */
namespace App.Events
{
    using System;

    internal sealed class ForwardingStream : oUl
    {
        private Poy target;

        private bool closeTarget;

        public ForwardingStream(Poy target, bool close)
        {
            this.target = target;
            this.closeTarget = close;
        }

        public override void WriteByte(int byteVal)
        {
            Write(new byte[]
            {
            (byte)byteVal
            }, 0, 1);
        }

        public override void Write(byte[] bytes, int offset, int size)
        {
            this.target.C(bytes, offset, size, false);
        }

        public override void Dispose()
        {
            try
            {
                // An empty buffer flagged true marks the end; any failure is rewrapped as ymK.
                this.target.C(new byte[0], 0, 0, true);
            }
            catch (Exception ex)
            {
                throw new ymK(ex);
            }
            finally
            {
                // Runs even if the final call throws, so the target still closes.
                if (this.closeTarget)
                {
                    this.target.Lo();
                }
            }
        }
    }
}
