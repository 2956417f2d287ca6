/*
 * Sends the same callbacks to Y instead of dix and does nothing when Y is null; gn and the reset
 * logic are inherited from HRu. OP, Qx, Ok and Qd hide HRu's methods rather than override them, so
 * a call through a reference typed as HRu still goes to dix.
 */
using rys220G;

namespace rys220G {
    internal class HdP : HRu, HRT, HRs {
        public override void Og(int code, string message) {
            if (Y != null) {
                Y.Og(code, message);
            }
        }

        public override void Qt(string message) {
            if (Y != null) {
                Y.Qt(message);
            }
        }

        public void OP(string name, string value) {
            if (Y != null) {
                Y.OP(name, value);
            }
        }

        public void Qx(string name) {
            if (Y != null) {
                Y.Qx(name);
            }
        }

        public void Ok(string name, string value) {
            if (Y != null) {
                Y.Ok(name, value);
            }
        }

        public void Qd(string name) {
            if (Y != null) {
                Y.Qd(name);
            }
        }

        public override void QE(string message) {
            if (Y != null) {
                Y.QE(message);
            }
        }

        public override void P(byte[] data, string name, string type, string value, bool[] flags) {
            if (Y != null) {
                Y.P(data, name, type, value, flags);
            }
        }
    }
}
