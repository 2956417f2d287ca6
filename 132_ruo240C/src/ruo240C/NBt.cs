/*
 * Pushes parse entries onto a stack limited to 100 slots; on overflow it unwinds the stack,
 * reports an error and sets a flag on the parser state.
 */
namespace ruo240C {

    internal partial class NBt {

        private static void LV(upA parser, upG value) {
            uYS state = parser.o;

            // Undoes ko's increment, so R points at the last stored entry before jg is called
            // until R drops below zero.
            parser.R--;
            while (parser.R >= 0) {
                jg(parser);
            }

            HA(value);

            xK(state, "parser stack overflow", new object[0]);
            state.B = 1;
            parser.o = state;
        }
        private static void ko(upA parser, int major, int minor, upG value) {
            upd entry = new upd();

            parser.R++;
            // Slots 0 to 99 are usable; when R reaches 100, the entry is not stored and LV unwinds
            // the stack instead.
            if (parser.R >= 100) {
                LV(parser, value);
            } else {
                parser.N[parser.R] = entry;
                entry.d = major;
                entry.e = minor;
                entry.R = value;
            }
        }

    }
}
