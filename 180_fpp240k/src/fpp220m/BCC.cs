/*
 * Holds a status text from a message payload and maps it to a Bdr connection state, under message
 * type Bwg.S.
 */
namespace fpp220m {
    internal sealed class BCC : BCK {
        private string transactionStatus;

        public override BwF SZ() {
            BwF type = Bwg.S;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            // Keeps W over the first byte of the payload; M reads this field, so it has a value
            // only after gm has run.
            transactionStatus = W(data, 0, 1);
            return data;
        }

        public Bdr M() {
            string status = transactionStatus;
            Bdr result;
            // "T" maps to InTransaction and "E" to Failed; whenever neither Xrg.v call is true the
            // result is Idle.
            if (Xrg.v(status, "T")) {
                result = Bdr.InTransaction;
            } else if (Xrg.v(status, "E")) {
                result = Bdr.Failed;
            } else {
                result = Bdr.Idle;
            }
            return result;
        }

        public override string ToString() {
            return base.ToString() + "(trans. status: " + transactionStatus + ")";
        }
    }
}
