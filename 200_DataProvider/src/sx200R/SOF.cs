/*
 * Records a start, length and node as a new entry on a stack with 100 slots.
 */
namespace sx200R {
    internal partial class SOF {
        private static void PushEntry(SOF.aaf stack, int start, int length, SOF.Ag node) {
            SOF.Al entry = new SOF.Al();
            // The index rises before the check, so when it reaches 100 no entry is stored and nW
            // receives the node.
            stack.s++;
            bool hasRoom = stack.s < 100;
            if (!hasRoom) {
                nW(stack, node);
            } else {
                stack.m[stack.s] = entry;
                entry.s = start;
                entry.l = length;
                entry.fhg = node;
            }
        }
    }
}
