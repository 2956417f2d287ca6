/*
 * Marks a message of type Bwg.c whose payload gm returns unchanged.
 */
namespace fpp220m {
    internal sealed class BCz : BCK {
        public override BwF SZ() {
            BwF type = Bwg.c;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            return data;
        }
    }
}
