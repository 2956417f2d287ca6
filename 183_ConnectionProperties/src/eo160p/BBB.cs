/*
 * Records kind, position and node at the next index of state.n, capped below 100, and otherwise
 * hands off to NB.
 */
namespace eo160p {
    internal partial class BBB {
        private static void Bz(BBB.je state, int kind, int position, BBB.ja node) {
            BBB.iy entry = new BBB.iy();
            // U grows even when the array is full: U=99 becomes 100, so NB runs.
            state.U++;
            bool hasRoom = state.U < 100;
            if (!hasRoom) {
                NB(state, node);
            } else {
                state.n[state.U] = entry;
                entry.O = kind;
                entry.e = position;
                entry.V = node;
            }
        }
    }
}
