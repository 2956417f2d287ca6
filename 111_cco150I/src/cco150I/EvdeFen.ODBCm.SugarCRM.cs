/*
 * Table-driven parser helpers: finding an action from a per-state offset plus a token, and pushing
 * state, major and value entries onto a stack of at most 100 entries, which is unwound with an
 * error report on overflow.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;

namespace cco150I {
    internal partial class ySk {
        private static int LookupAction(int state, int token) {
            // The state's base offset plus the token indexes bpc; for example, base 40 and token 3
            // reads bpc[43].
            int index = bpf[state];
            index += token;
            int action = bpc[index];
            return action;
        }
        private static void HandleStackOverflow(ySk.vj parser, ySk.vM value) {
            ySk.dW context = parser.btd;
            // Undoes the increment PushState made before its check, then calls PS repeatedly while
            // L stays at or above zero.
            parser.L--;
            while (parser.L >= 0) {
                PS(parser);
            }
            mY<ySk.vM>(value);
            mT(context, "parser stack overflow", new object[0]);
            context.l = 1;
            parser.btd = context;
        }
        private static void PushState(ySk.vj parser, int state, int major, ySk.vM value) {
            ySk.vN entry = new ySk.vN();
            parser.L++;
            // Slots 0 to 99 are usable; an increment that reaches 100 goes to overflow handling
            // instead of storing.
            bool hasRoom = parser.L < 100;
            if (!hasRoom) {
                HandleStackOverflow(parser, value);
            } else {
                parser.h[parser.L] = entry;
                entry.G = state;
                entry.o = major;
                entry.g = value;
            }
        }
    }
}
