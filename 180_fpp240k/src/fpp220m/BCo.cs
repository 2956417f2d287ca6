/*
 * Reads two 4-byte integers from a payload, a process id at offset 0 and a secret key at offset 4,
 * returned through p and k.
 */
namespace fpp220m {
    internal sealed class BCo : BCK {
        private int processId;

        private int secretKey;

        public override BwF SZ() {
            BwF type = Bwg.L;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            processId = BTr.v(data, 0);
            secretKey = BTr.v(data, 4);
            return data;
        }

        public int p() {
            return processId;
        }

        public int k() {
            return secretKey;
        }
    }
}
