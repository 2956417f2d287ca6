/*
 * Keeps a raised flag: U sets it, b clears it, and k throws XMQ for as long as it stays set.
 */
namespace ks230A {
    internal class XMN {
        private bool signaled;
        public void U() {
            this.signaled = true;
        }
        public void k() {
            bool isSignaled = this.signaled;
            if (isSignaled) {
                throw new XMQ();
            }
        }
        public void b() {
            this.signaled = false;
        }
    }
}
