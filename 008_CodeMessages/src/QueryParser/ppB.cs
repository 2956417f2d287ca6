namespace QueryParser
{
    internal partial class ppB
    {
        private static void StackOverflow(ppB.oq parser, ppB.op minor)
        {
            ppB.sd context = parser.clc;
            // Undoes the increment Shift made before detecting overflow, so K points at the last
            // stored entry again.
            parser.K--;
            // The loop ends only once jF has lowered K below zero, emptying the stack.
            while (parser.K >= 0)
            {
                ppB.jF(parser);
            }
            ppB.iR<ppB.op>(minor);
            ppB.nt(context, "parser stack overflow", new object[0]);
            context.p = 1;
            parser.clc = context;
        }

        private static void Shift(ppB.oq parser, int newState, int major, ppB.op minor)
        {
            ppB.cD entry = new ppB.cD();
            parser.K++;
            // Entries occupy indices 0 to 99, so a push that would land at index 100 goes to
            // StackOverflow and nothing is stored.
            if (parser.K >= 100)
            {
                ppB.StackOverflow(parser, minor);
            }
            else
            {
                parser.r[parser.K] = entry;
                entry.x = newState;
                entry.G = major;
                entry.a = minor;
            }
        }
    }
}
