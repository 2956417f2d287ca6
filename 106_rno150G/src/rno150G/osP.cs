/*
 * Pushes an entry holding a state, value and node into parser.t, or calls HF once the index
 * reaches 100.
 */
namespace rno150G {
    internal partial class osP {
        private static void bs(osP.ct parser, int state, int value, osP.Vy node) {
            osP.Vw entry = new osP.Vw();
            // The index advances before the check, so slot 99 is the last one filled.
            parser.I++;
            bool hasRoom = parser.I < 100;
            if (!hasRoom) {
                HF(parser, node);
            } else {
                parser.t[parser.I] = entry;
                entry.T = state;
                entry.G = value;
                entry.I = node;
            }
        }
    }
}
