/*
 * ReadSignificantToken consumes tokens with parser.A() and returns the first one whose S is not
 * Sq.u and for which parser.j() is false, or MS.U once parser.Bj() holds. SkipIgnoredTokens calls
 * parser.A() only while parser.l().S equals Sq.u.
 */
namespace rno150J {
    internal sealed class TokenHelper
    {
        public static MS ReadSignificantToken(MZ parser)
        {
            while (!parser.Bj())
            {
                MS ms = parser.A();
                if ((ms.S != Sq.u) && !parser.j())
                {
                    return ms;
                }
            }
            return MS.U;
        }

        public static void SkipIgnoredTokens(MZ parser)
        {
            while (!parser.Bj())
            {
                if (parser.l().S != Sq.u)
                {
                    return;
                }
                parser.A();
            }
        }
    }
}
