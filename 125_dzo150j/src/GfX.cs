/*
 * Pushes an entry holding state, value and context onto the stack's R array, calling Mp instead
 * once the index reaches 100.
 */
using System.Data.Common;

namespace dzo150j {
    internal partial class GfX {
        private static void rt(qs stack, int state, int value, qo context) {
            qr entry = new qr();
            // The index advances before the check, so it stays advanced even when Mp runs.
            stack.x++;
            bool hasRoom = stack.x < 100;
            if (!hasRoom) { Mp(stack, context); }
            else {
                stack.R[stack.x] = entry;
                entry.J = state;
                entry.l = value;
                entry.L = context;
            }
        }
    }
}
