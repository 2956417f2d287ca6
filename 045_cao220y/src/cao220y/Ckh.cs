/*
 * Pushes a new entry holding state, value and token into the context's array Y at index P, and
 * calls TS instead once P reaches 100.
 */
namespace cao220y
{
    internal partial class Ckh
    {
        private static void oh(cQ context, int state, int value, cK token)
        {
            wv entry = new wv();
            // P is raised before the check, so it stays raised when TS runs and no entry is
            // stored.
            context.P += 1;
            bool hasRoom = context.P < 100;
            if (!hasRoom)
            {
                TS(context, token);
                return;
            }
            // The entry is stored before its fields are set, which works because Y keeps a
            // reference to the same object.
            context.Y[context.P] = entry;
            entry.k = state;
            entry.n = value;
            entry.b = token;
        }
    }
}
