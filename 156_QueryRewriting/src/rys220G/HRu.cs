/*
 * Passes each event callback on to dix when dix is set and drops it otherwise, and adds a
 * connection reset in front of the HRJ reset. gy runs ResetConnectionState and then base.gy, so
 * connection state is cleared before the document state in HRJ.
 */
using rys220G;

namespace rys220G {
    internal partial class HRu : HRJ, HRT, HRs {
        public override void Og(int code, string message) {
            if (dix != null) {
                dix.Og(code, message);
            }
        }

        public override void Qt(string message) {
            if (dix != null) {
                dix.Qt(message);
            }
        }

        public void OP(string name, string value) {
            if (dix != null) {
                dix.OP(name, value);
            }
        }

        public void Qx(string name) {
            if (dix != null) {
                dix.Qx(name);
            }
        }

        public void Ok(string name, string value) {
            if (dix != null) {
                dix.Ok(name, value);
            }
        }

        public void Qd(string name) {
            if (dix != null) {
                dix.Qd(name);
            }
        }

        public override void QE(string message) {
            if (dix != null) {
                dix.QE(message);
            }
        }

        public override void P(byte[] data, string name, string type, string value, bool[] flags) {
            if (dix != null) {
                dix.P(data, name, type, value, flags);
            }
        }

        public void gn() {
            if (dix != null) {
                dix.gn();
            }
        }

        /// <summary>
        /// Restores the connection defaults: w to 2, q to true, h to 0L, and m and diw to null.
        /// </summary>
        private void ResetConnectionState() {
            this.m = null;
            div = false;
            q = true;
            h = 0L;
            this.A = 0;
            w = 2;
            diw = null;
            diu.gx();
            Y.h();
            x.gx();
        }

        public override int gy() {
            ResetConnectionState();
            return base.gy();
        }
    }
}
