/*
 * Marks a message of type Bwg.H whose payload gm returns unchanged.
 */
namespace fpp220m {
    internal sealed class BCn : BCK {
        public override BwF SZ() {
            BwF type = Bwg.H;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            return data;
        }
    }
}
