/*
 * Pushes a new entry holding start, handle and owner onto a stack with at most 100 slots, and
 * passes the stack and owner to MP when it is full.
 */
using System.Management;
using System.Windows.Forms;

namespace caldeRa {
    internal partial class xVb {
        private static void qf(xVb.ej stack, int start, int handle, xVb.yp owner) {
            xVb.ei entry = new xVb.ei();
            stack.p++;
            // The pointer is advanced before the check, so index 99 is the last slot written: 99
            // moves to 100, which goes to MP.
            bool hasRoom = stack.p < 100;
            if (!hasRoom) {
                MP(stack, owner);
            } else {
                stack.i[stack.p] = entry;
                entry.s = start;
                entry.h = handle;
                entry.r = owner;
            }
        }
    }
}
