/*
 * Pushes two ints and an item onto the stack at the incremented index, or passes the item to gQ
 * once that index reaches 100.
 */
namespace rro150C {
    internal partial class WSx {
        private static void qE(WSx.pr stack, int first, int second, WSx.pd item) {
            WSx.pn entry = new WSx.pn();
            // The count goes up even when the entry is then not stored.
            stack.l++;
            bool hasRoom = stack.l < 100;
            if (!hasRoom) {
                gQ(stack, item);
            } else {
                stack.d[stack.l] = entry;
                entry.A = first;
                entry.f = second;
                entry.Q = item;
            }
        }
    }
}
