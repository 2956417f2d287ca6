/*
 * Keeps two strings from a payload, the first from its leading byte and the second from the bytes
 * after it, unless that leading byte is zero.
 */
namespace fpp220m {
    internal sealed class BCm : BCK {
        private string[] parts = new string[] { "", "" };

        public override BwF SZ() {
            BwF type = Bwg.J;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            if (data[0] != 0) {
                parts[0] = W(data, 0, 1);
                int end = this.v(data, 0);
                parts[1] = W(data, 1, end - 2);
            }
            return data;
        }

        public string[] B() {
            return parts;
        }
    }
}
