/*
 * Pushes a frame holding start, end and handler onto the state's slot array at the incremented
 * index k, calling VN instead once k reaches 100.
 */
namespace rcp200q {
    internal partial class LvP {
        private static void uk(LvP.ev state, int start, int end, LvP.abw handler) {
            LvP.abx frame = new LvP.abx();
            state.k++;
            // For example, k at 99 becomes 100 here, so no frame is stored and VN runs; k stays
            // incremented either way.
            bool hasRoom = state.k < 100;
            if (!hasRoom) {
                VN(state, handler);
            } else {
                state.T[state.k] = frame;
                frame.M = start;
                frame.s = end;
                frame.C = handler;
            }
        }
    }
}
