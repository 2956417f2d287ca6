/*
 * Passes each call on to f; Pwd first clears any pending ksr handle, and xq runs the base class
 * step before f's.
 */
using dto230v;
namespace dto230v {
    internal sealed class tdr : tdi, tdj {
        public void Pwt(bool enabled) {
            f.Pwt(enabled);
        }

        public void Pwx(bool enabled) {
            f.Pwx(enabled);
        }

        public override void xq() {
            base.xq();
            f.xq();
        }

        public void Pwd(tdQ target) {
            // Zero means no handle is pending, so the block runs only for a nonzero ksr.
            bool noPendingHandle = ksr == 0L;
            if (!noPendingHandle) {
                ksp.A(ksr);
                ksz.D(ksr);
                f.PCN(ksr);
                f.B();
                // Resetting to zero keeps a later Pwd from passing the same handle again.
                ksr = 0L;
            }

            // Runs whether or not a handle was pending.
            f.Pwd(target);
        }

        public void bk(byte[] buffer, int offset, int count) {
            f.bk(buffer, offset, count);
        }

        public void tq(int value) {
            f.tq(value);
        }

        public void Pwq(int value) {
            f.Pwq(value);
        }

        public void Pww() {
            f.Pww();
        }

        public void PwC() {
            f.PwC();
        }

        public void PwZ(string value) {
            f.PwZ(value);
        }

        public void PCN(long handle) {
            f.PCN(handle);
        }
    }
}
