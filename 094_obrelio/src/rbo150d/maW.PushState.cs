/*
 * Pushes a new entry holding the state, major and minor values onto the parser's stack F, or calls
 * Jl instead once the index reaches 100.
 */
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace rbo150d
{
    internal partial class maW
    {
        private static void ot(nc parser, int newState, int major, GE minor)
        {
            mu entry = new mu();
            parser.u++;
            // The index is incremented before this check, so it stays advanced when Jl runs.
            bool flag = parser.u >= 100;
            if (flag)
            {
                Jl(parser, minor);
            }
            else
            {
                parser.F[parser.u] = entry;
                entry.s = newState;
                entry.m = major;
                entry.p = minor;
            }
        }
    }
}
