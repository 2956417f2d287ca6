/*
 * Pairs one key bag with the two attribute strings Sey reads for it.
 */
namespace dxo200P {
    internal sealed class SeG {
        internal string X = "";
        internal string L = "";
        internal SbN l = null;

        public SeG() {
        }
    }
}
