/*
 * Marks a message of type Bwg.D whose payload gm returns unchanged.
 */
namespace fpp220m {
    internal sealed class BCr : BCK {
        public override BwF SZ() {
            BwF type = Bwg.D;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            return data;
        }
    }
}
