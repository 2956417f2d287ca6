/*
 * Pushes an entry holding two integers and a node onto a stack of 100 slots, and hands any
 * overflow to cr.
 */
namespace eo160m {
    internal partial class EEv {
        private static void Qg(EEv.ls stack, int first, int second, EEv.lB node) {
            EEv.lq entry = new EEv.lq();
            stack.j++;
            // The index advances before the check, so a j of 99 becomes 100 and goes to cr, and j
            // keeps that value.
            bool hasRoom = stack.j < 100;
            if (!hasRoom) {
                cr(stack, node);
            } else {
                stack.k[stack.j] = entry;
                entry.p = first;
                entry.F = second;
                entry.x = node;
            }
        }
    }
}
