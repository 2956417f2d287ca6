/*
 * Forwards most calls unchanged to the inner object W; zU runs the base version before W's, and
 * oaY first releases any nonzero stored handle kno.
 */
namespace owo230N {
    internal sealed class JIC : JIO, JIV {
        public void oat(bool value) {
            W.oat(value);
        }
        public void oas(bool value) {
            W.oas(value);
        }
        public override void zU() {
            base.zU();
            W.zU();
        }
        public void oaY(JIT target) {
            bool noPendingHandle = kno == 0L;
            if (!noPendingHandle) {
                knm.O(kno);
                U.B(kno);
                W.oag(kno);
                W.i();
                // Zeroing kno marks the handle as released, so the next oaY call skips this
                // cleanup block and goes straight to W.oaY.
                kno = 0L;
            }

            W.oaY(target);
        }

        public void Xk(byte[] buffer, int offset, int count) {
            W.Xk(buffer, offset, count);
        }
        public void wj(int value) {
            W.wj(value);
        }
        public void oaj(int value) {
            W.oaj(value);
        }
        public void opY() {
            W.opY();
        }
        public void ops() {
            W.ops();
        }
        public void oak(string text) {
            W.oak(text);
        }
        public void oag(long handle) {
            W.oag(handle);
        }
    }
}
